using UnityEngine;
using SimpleJSON;
using LitJson;
using System;
using System.Globalization;
/// <summary>
/// This class is supposed to be the front-end for all functions of currency management. Meaning that other managers will update through and store here.
/// 
/// </summary>
public class VirtualCurrencyMan : MonoBehaviour 
{
  private UILabel  woolAmountLabel;
  private float  m_fAmountChange;
  private int m_iTargetWoolAmount;
  private int m_iCurrentWoolAmount;
  
  // using a singleton to make sure there is only one instance of this class
  private static VirtualCurrencyMan m_Instance = null;
  
  void Start()
  {
  }
  
  /// <summary>
  /// Singleton kept across scenes; later copies destroy themselves, so only the first instance
  /// subscribes to balance events.
  /// </summary>
  void Awake()
  {
    if(m_Instance == null)
    {
      m_Instance = this;
      DontDestroyOnLoad(gameObject);
      
      // Register for events that might occur from ServerMan
      ServerMan.m_BalanceReceivedEvent += OnBalanceReceived;
    }
    else
    {
      Destroy(gameObject);
      return;
    }
  }
  
  void OnDestroy()
  {
    // Only the registered instance unsubscribes; destroyed duplicates never subscribed.
    if(m_Instance == this)
    {
      ServerMan.m_BalanceReceivedEvent -= OnBalanceReceived;
    }
  }
  
  public static VirtualCurrencyMan Instance
  {
    get
    {
      return m_Instance;
    }
  }
  
  public int GetBalance()
  {
    // Save data is the only record of the balance; the fields above are not used for it.
    return SaveData.GetInt("CurrencyAmount", 0);
  }
  
  public void OnBalanceReceived(JsonData data)
  {
    int newBalance = 0;
    // A reply with no readable balance leaves the balance as it is.
    if(DecodeBalance(data, out newBalance))
      SetBalance(newBalance);

    // Finally tell everyone that the balance update is done
    EventMan.OnBalanceUpdated();

  }
  
  
  public void SetBalance(int NewBalance)
  {
    // A negative value is logged and not saved, but the display is still refreshed.
    if(NewBalance >= 0)
    {
      SaveData.SetInt("CurrencyAmount", NewBalance);
      Log.DebugOut("VirtualCurrency: setting balance to "+NewBalance);
    }
    else
      Log.ErrorOut("VirtualCurrency::SetBalance - trying to set a negative balance "+NewBalance);

    UpdateWoolDisplay();
  }

  public void AddToBalance(int amount)
  {
    int currentBalance = GetBalance();
    SetBalance(currentBalance + amount);
  }

  private void UpdateWoolDisplay()
  {
    CurrencyControl.ForceUpdateBalance();
  }
  
  /// <summary>
  /// Accepts the wool value as a string, a double or an integer; fractions are truncated, e.g.
  /// "12.7" gives 12.
  /// </summary>
  private bool DecodeBalance(JsonData data, out int newBalance)
  {
    bool hasBalance = false;
    newBalance = 0;
    if(data != null && data.IsObject && data.Keys.Contains("currencies"))
    {
      JsonData currenciesData = data["currencies"];
      if(currenciesData != null && currenciesData.IsObject && currenciesData.Keys.Contains("wool"))
      {
        JsonData woolData = currenciesData["wool"];
        if(woolData != null)
        {
          if(woolData.IsString)
          {
            float floatBalance = 0.0f;
            string stringBalance = (string)woolData;
            if(float.TryParse(stringBalance, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out floatBalance))
            {
              newBalance = (int)floatBalance;
              hasBalance = true;
            }
          }
          else if(woolData.IsDouble)
          {
            newBalance = (int)(double)woolData;
            hasBalance = true;
          }
          else
          {
            newBalance = (int)woolData;
            hasBalance = true;
          }
        }
      }
    }
    
    return hasBalance;
  }
}
