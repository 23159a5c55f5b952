/*
 * Keeps one instance alive across scene loads that holds a license flag, caps the frame rate at
 * startup and can draw a build-info label. Awake destroys later duplicates before initialising.
 * ShowBuildInfo creates the label style and refreshes the text on each login. HideBuildInfo clears
 * the style, which stops OnGUI from drawing.
 */
using UnityEngine;
using System;

public class AppSettingsMan : MonoBehaviour
{
	// private variables
	private bool     m_bLicenseVerified;
	private GUIStyle m_BuildInfoStyle;
	private string   m_BuildInfoText;

	// public functions
	public bool IsLicenseVerified()
	{
		return(m_bLicenseVerified);
	}

	public void SetLicenseVerified(bool verified)
	{
		m_bLicenseVerified = verified;
	}

	// MonoBehaviour functions
	private static AppSettingsMan m_Instance = null;
	public static AppSettingsMan Instance
	{
		get{ return(m_Instance);}
	}

	void Awake()
	{ 
		// initialise variables
		if(m_Instance == null)
		{
			m_Instance = this;
			DontDestroyOnLoad(this.gameObject);			
		}
		else
		{
			Destroy(gameObject);
			// Returning here keeps a duplicate from rerunning InitialiseApp.
			return;
		}
		InitialiseApp();
	}

	public void ShowBuildInfo()
	{
		if(m_BuildInfoStyle == null)
		{
			m_BuildInfoStyle           = new GUIStyle();
			m_BuildInfoStyle.normal.textColor = Color.white;
			m_BuildInfoStyle.fontSize  = 16;
			m_BuildInfoStyle.fontStyle = FontStyle.Bold;
			m_BuildInfoStyle.alignment = TextAnchor.LowerRight;
		}
		ServerMan.m_LoggedInEvent += SetBuildInfoText;
		SetBuildInfoText();
	}

	public void HideBuildInfo()
	{
		m_BuildInfoStyle = null;
		m_BuildInfoText  = string.Empty;
		ServerMan.m_LoggedInEvent -= SetBuildInfoText;
	}

	void SetBuildInfoText()
	{
		// The text is the upper-cased player id, the game URL and 1.2 formatted as a string,
		// joined by "; ".
		m_BuildInfoText = OnlineAccountMan.instance.player.id.ToUpper() + "; " + OnlineDirectoryService.GameURL + "; " + 1.2f.ToString();
	}

	void OnGUI()
	{
		// scaled relative to a nominal 1039x585 resolution
		if(m_BuildInfoStyle != null)
		{
			// At 2078x1170 the scale is (2,2), so the label rect at (625,565) is drawn at
			// (1250,1130).
			Vector3 scaleVector = new Vector3(Screen.width / 1039f, Screen.height / 585f, 1); 
			Matrix4x4 oldMatrix = GUI.matrix;
			Matrix4x4 scaledMatrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, scaleVector);
			GUI.matrix = scaledMatrix;

			GUI.Label(new Rect(625,565,400,20), m_BuildInfoText, m_BuildInfoStyle);

			// restore the original matrix
			GUI.matrix = oldMatrix;
		}
	}

	private void InitialiseApp()
	{
		// limit frame rate based on graphics memory
		Application.targetFrameRate = (SystemInfo.systemMemorySize > 829)?60:30;

		// The label stays hidden until ShowBuildInfo is called.
		HideBuildInfo();
	}
}
