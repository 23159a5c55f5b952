using UnityEngine;

/// <summary>
/// The in-game pause menu. It shows the frontend's own options and how-to-play screens, one at a
/// time, as its children (those screens find it to move between each other), and holds the
/// game and its music paused while it is open. It opens on the options screen.
/// </summary>
public class PauseGame : MonoBehaviour
{
	public string m_OptionsScreenName = "Menus/OptionsScreen";
	public string m_HowToPlayScreenName = "Menus/HowToPlayScreen";

	private GameObject m_CurrentScreen = null;
	private bool m_WePaused = false;

	void OnEnable()
	{
		// Only a pause made here is undone later, so an existing pause survives the menu.
		if (HudMan.Instance != null && !HudMan.Instance.IsSoftPaused())
		{
			m_WePaused = true;
			HudMan.Instance.SoftPause();
		}
		if (MusicPlayerMan.Instance != null)
		{
			MusicPlayerMan.Instance.Pause(true);
		}
	}

	void OnDisable()
	{
		if (m_WePaused && HudMan.Instance != null)
		{
			HudMan.Instance.SoftUnPause();
		}
		m_WePaused = false;
		if (MusicPlayerMan.Instance != null)
		{
			MusicPlayerMan.Instance.Unpause();
		}
	}

	void Start()
	{
		if (m_CurrentScreen == null)
		{
			OptionsMenu();
		}
	}

	public void OptionsMenu()
	{
		ShowScreen(m_OptionsScreenName);
	}

	public void HowToPlayMenu()
	{
		ShowScreen(m_HowToPlayScreenName);
	}

	private void ShowScreen(string screenName)
	{
		GameObject prefab = Resources.Load(screenName, typeof(GameObject)) as GameObject;
		if (prefab == null)
		{
			Log.ErrorOut("ERROR:PauseGame: could not load screen (" + screenName + ")");
			return;
		}

		if (m_CurrentScreen != null)
		{
			Destroy(m_CurrentScreen);
		}
		m_CurrentScreen = NGUITools.AddChild(gameObject, prefab);
	}
}
