/*
 * Supplies localized UI text from a singleton that lives across scene loads. The first instance to
 * wake keeps itself and picks the Localization language from the device's system language, and any
 * later copy destroys its own GameObject. GetText asks Localization first and falls back to a
 * built-in table of resource-check, download and license messages when that lookup gives nothing
 * or gives the key back. The table covers the same French, German, Spanish, Polish and Russian set
 * as SetLanguage, with English for every other language. ReloadLocalization clears Localization's
 * state and then picks the language again.
 */
using UnityEngine;
using System;

public class TextMan : MonoBehaviour 
{
	/// <summary>
	/// Set by the first Awake, so Instance returns null to callers that run before any TextMan has
	/// woken.
	/// </summary>
	private static TextMan m_Instance		= null;	
	public static TextMan Instance          { get { return m_Instance; } }
	
	void Awake()
	{
     	// Only the first TextMan survives. A later copy destroys its whole GameObject and returns
     	// before SetLanguage, so only the kept instance sets the language.
     	if( m_Instance == null )
        {
            m_Instance = this;
            DontDestroyOnLoad( gameObject );
        }
        else
        {
            Destroy( gameObject );
            return;
        }
		
		SetLanguage();
	}
	
	public string GetText( string textID )
	{
		// Localization.Get may give back the key itself when it has no entry.
		string text = Localization.Get( textID );
		
		// An echoed key counts as missing. For example, on a Spanish device
		// GetText("FEText.DownloadResources") gets "FEText.DownloadResources" back and falls
		// through to the table, which gives "Descargando recursos...".
		if( string.IsNullOrEmpty( text ) || text == textID )		
		{
			text = GetTextFromHardcodeTable( textID );
		}
		
		return text;
	}
	
	/// <summary>
	/// Each branch compares the ID exactly and case-sensitively, then switches on
	/// Application.systemLanguage for the same five languages SetLanguage maps, with English as the
	/// default. This text is available without any Localization data.
	/// </summary>
	private string GetTextFromHardcodeTable( string textID )
	{
		if( textID == "FEText.PleaseWaitResCheck" )
		{
			switch( Application.systemLanguage )
			{ 		
			case SystemLanguage.French:	
				return "Veuillez patienter... Vérification des ressources...";
			case SystemLanguage.German:
				return "Bitte warte ... Ressourcen werden überprüft ...";
			case SystemLanguage.Spanish:
				return "Espera mientras comprobamos los recursos...";
			case SystemLanguage.Polish:
				return "Czekaj... Sprawdzanie zasobów...";
			case SystemLanguage.Russian:
				return "Пожалуйста, подождите... Идет проверка ресурсов...";
			default:
				return "Please Wait... Checking Resources...";
			}
		}
		else if( textID == "FFEText.ErrorOnResCheck" )
		{
			switch( Application.systemLanguage )
			{ 		
			case SystemLanguage.French:	
				return "Une erreur est survenue lors de la vérification des ressources...";
			case SystemLanguage.German:
				return "Beim Überprüfen der Ressourcen ist ein Fehler aufgetreten ...";
			case SystemLanguage.Spanish:
				return "Ha ocurrido un error al intentar comprobar los recursos...";
			case SystemLanguage.Polish:
				return "Podczas próby sprawdzenia zasobów wystąpił błąd...";
			case SystemLanguage.Russian:
				return "При проверке ресурсов произошла ошибка...";
			default:
				return "An error has occurred while trying to check resources...";
			}
		}		
		else if( textID == "FEText.DownloadResources" )
		{
			switch( Application.systemLanguage )
			{ 		
			case SystemLanguage.French:	
				return "Téléchargement de ressources...";
			case SystemLanguage.German:
				return "Ressourcen werden heruntergeladen ...";
			case SystemLanguage.Spanish:
				return "Descargando recursos...";
			case SystemLanguage.Polish:
				return "Pobieranie zasobów...";
			case SystemLanguage.Russian:
				return "Загрузка ресурсов...";
			default:
				return "Downloading Resources...";
			}
		}
		else if( textID == "FEText.ExtStorageNA" )
		{
			switch( Application.systemLanguage )
			{ 		
			case SystemLanguage.French:	
				return "Mémoire externe non disponible.";
			case SystemLanguage.German:
				return "Externer Speicher nicht verfügbar.";
			case SystemLanguage.Spanish:
				return "El almacenamiento externo no está disponible.";
			case SystemLanguage.Polish:
				return "Zewnętrzna pamięć jest niedostępna.";
			case SystemLanguage.Russian:
				return "Внешняя память недоступна.";
			default:
				return "External storage is not available.";
			}
		}
		else if( textID == "FEText.ErrorQuitDownload" )
		{
			switch( Application.systemLanguage )
			{ 		
			case SystemLanguage.French:	
				return "Une erreur est survenue lors de la récupération des ressources.\nSélectionnez le bouton Retour pour quitter.";
			case SystemLanguage.German:
				return "Beim Abrufen der Ressourcen ist ein Fehler aufgetreten.\nDrücke zum Beenden auf die Zurück-Schaltfläche.";
			case SystemLanguage.Spanish:
				return "Ha ocurrido un error al obtener los recursos.\nPulsa el botón Atrás para salir.";
			case SystemLanguage.Polish:
				return "Podczas pozyskiwania zasobów wystąpił błąd.\nAby wyjść, naciśnij przycisk Wstecz.";
			case SystemLanguage.Russian:
				return "При получении ресурсов произошла ошибка.\nНажмите кнопку \"Назад\", чтобы выйти.";
			default:
				return "There was an error obtaining resources.\nPress the back button to quit.";
			}
		}
		else if( textID == "FEText.PleaseWaitLicenseCheck" )
		{
			switch( Application.systemLanguage )
			{ 		
			case SystemLanguage.French:	
				return "Veuillez patienter... Vérification de la licence...";
			case SystemLanguage.German:
				return "Bitte warten ... Lizenz wird überprüft ...";
			case SystemLanguage.Spanish:
				return "Espera... Comprobando licencia...";
			case SystemLanguage.Polish:
				return "Czekaj... Sprawdzanie licencji...";
			case SystemLanguage.Russian:
				return "Пожалуйста, подождите... Идет проверка лицензии...";
			default:
				return "Please Wait... Checking License...";
			}
		}
		else if( textID == "FEText.LVL_LicesenseOK" )
		{
			switch( Application.systemLanguage )
			{ 		
			case SystemLanguage.French:	
				return "Licence valide.";
			case SystemLanguage.German:
				return "Lizenz gültig.";
			case SystemLanguage.Spanish:
				return "Licencia validada.";
			case SystemLanguage.Polish:
				return "Licencja potwierdzona.";
			case SystemLanguage.Russian:
				return "Лицензия подтверждена.";
			default:
				return "License Validated.";
			}
		}
		else if( textID == "FEText.LVL_LicenseFailed" )
		{
			switch( Application.systemLanguage )
			{ 		
			case SystemLanguage.French:	
				return "Licence non valide.";
			case SystemLanguage.German:
				return "Lizenz ungültig.";
			case SystemLanguage.Spanish:
				return "Licencia no válida.";
			case SystemLanguage.Polish:
				return "Licencja nieważna.";
			case SystemLanguage.Russian:
				return "Лицензия недействительна.";
			default:
				return "License Invalid.";
			}
		}
		else if( textID == "FEText.LVL_ErrorContactServer" )
		{
			switch( Application.systemLanguage )
			{ 		
			case SystemLanguage.French:	
				return "Erreur de connexion au serveur de licences.";
			case SystemLanguage.German:
				return "Fehler bei der Verbindungsherstellung mit dem Lizenzierungs-Server.";
			case SystemLanguage.Spanish:
				return "Error al contactar con el servidor de licencias.";
			case SystemLanguage.Polish:
				return "Nastąpił błąd podczas łączenia z serwerem licencji.";
			case SystemLanguage.Russian:
				return "Ошибка при подключении к серверу лицензий.";
			default:
				return "Error contacting licensing server.";
			}
		}
		else if( textID == "FEText.LVL_ErrorServerFailure" )
		{
			switch( Application.systemLanguage )
			{ 		
			case SystemLanguage.French:	
				return "Erreur du serveur de licences.";
			case SystemLanguage.German:
				return "Fehler auf dem Lizenzierungs-Server.";
			case SystemLanguage.Spanish:
				return "Error con el servidor de licencias.";
			case SystemLanguage.Polish:
				return "Błąd związany z serwerem licencji.";
			case SystemLanguage.Russian:
				return "Ошибка на сервере лицензий.";
			default:
				return "Error on licensing server.";
			}
		}
		else if( textID == "FEText.LVL_BackAndTryAgain" )
		{
			switch( Application.systemLanguage )
			{ 		
			case SystemLanguage.French:	
				return "Sélectionnez le bouton Retour pour quitter et réessayez ultérieurement.";
			case SystemLanguage.German:
				return "Drücke zum Beenden die Zurück-Schaltfläche und versuche es später nochmal.";
			case SystemLanguage.Spanish:
				return "Pulsa el botón Atrás para salir y vuelve a intentarlo más tarde.";
			case SystemLanguage.Polish:
				return "Aby wyjść, naciśnij przycisk Wstecz. Spróbuj ponownie później.";
			case SystemLanguage.Russian:
				return "Нажмите кнопку \"Назад\", чтобы выйти и попытаться снова позднее.";
			default:
				return "Press the back button to quit and try again later.";
			}
		}	
		else if( textID == "FEText.LVL_TapToRetry" )
		{
			switch( Application.systemLanguage )
			{ 		
			case SystemLanguage.French:	
				return "Touchez pour réessayer.";
			case SystemLanguage.German:
				return "Tippe für einen erneuten Versuch.";
			case SystemLanguage.Spanish:
				return "Toca para reintentar.";
			case SystemLanguage.Polish:
				return "Naciśnij, aby ponowić próbę.";
			case SystemLanguage.Russian:
				return "Коснись, чтобы попробовать снова.";
			default:
				return "Tap to retry.";
			}
		}
		
		// An ID the table does not know comes back unchanged, so in this case GetText returns the
		// raw key rather than null or an empty string.
		return textID;
	}
	
	/// <summary>
	/// Tokens are wrapped in percent signs, and every occurrence is replaced. For example,
	/// SearchReplace("Score %N%", "N", "5") gives "Score 5".
	/// </summary>
	public string SearchReplace(string original, string token, string replacement)
	{ 		
		return original.Replace("%"+ token +"%", replacement);
	}
	
	
	public void ReloadLocalization()
	{
		// Clears Localization's set flag and language so the assignment in SetLanguage starts from
		// an empty state instead of the previous language.
		Localization.localizationHasBeenSet = false;
		Localization.language = String.Empty;
		
		SetLanguage();
	}
	
	void SetLanguage()
	{
		// Maps the system language to a Localization language name. Any system language outside
		// these five cases, including ones the table also lacks, falls back to "English".
		switch( Application.systemLanguage )
		{ 		
		case SystemLanguage.French:	
			Localization.language = "French";
			break;
		case SystemLanguage.German:
			Localization.language = "German";
			break;
		case SystemLanguage.Spanish:
			Localization.language = "Spanish";
			break;
		case SystemLanguage.Russian:
			Localization.language = "Russian";
			break;
		case SystemLanguage.Polish:
			Localization.language = "Polish";
			break;
		default:
			Localization.language = "English";
			break;					
		}
		
		// Logs the chosen language so a wrong mapping can be seen in debug output.
		Log.DebugOut( "TextMan::SetLanguage - Setting localization to '" + Localization.language + "'." );
	}
}
