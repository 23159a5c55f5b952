/*
 * Single-instance holder for the frontend background, a prefab loaded from Resources by name and
 * parented under this object. Only one background prefab is alive at a time. Asking for the theme
 * already shown does nothing, and a failed load clears the theme name so the same name can be
 * tried again.
 */
using UnityEngine;

public class FrontendBackground : MonoBehaviour
{
	private GameObject m_Background = null;
	private string m_CurrentBackgroundTheme = string.Empty;
	
	private static FrontendBackground m_Instance = null;
	public static FrontendBackground Instance
	{
		get{ return m_Instance; }
	}

	private void Awake()
	{
		// A second instance destroys its own game object, so the first one stays as Instance.
		if(m_Instance == null)
		{
			m_Instance = this;			
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	void Start()
	{
		ShowBackground("Background");		
	}

	public void SetBackgroundPrefab(string prefabName)
	{
		ShowBackground(prefabName);
	}
	
	public void DestroyBackground()
	{
		if(m_Background != null)
		{
			Destroy(m_Background);
			m_Background = null;
		}

		m_CurrentBackgroundTheme = string.Empty;
	}
	
	private void ShowBackground(string newBackground)
	{
		if(newBackground == m_CurrentBackgroundTheme)
		{
			return;
		}
		
		if(m_Background != null)
		{
			Destroy(m_Background);
			m_Background = null;
		}
		
		m_CurrentBackgroundTheme = newBackground;

		// An empty name just removes the current background.
		if(m_CurrentBackgroundTheme.Length > 0)
		{
			GameObject background = Resources.Load(m_CurrentBackgroundTheme, typeof(GameObject)) as GameObject;
			
			if(background != null)
			{
				m_Background = Instantiate(background) as GameObject;
			}
			
			if(m_Background != null)
			{
				m_Background.transform.parent = gameObject.transform;
			}
			else
			{
				Log.ErrorOut("ERROR: could not use prefab (" + m_CurrentBackgroundTheme + ")");
				m_CurrentBackgroundTheme = string.Empty;
			}
		}
	}
}
