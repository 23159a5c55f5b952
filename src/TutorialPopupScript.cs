/*
 * Modal tutorial popup. When enabled it soft-pauses the HUD and hides the ability bars, pause
 * button and help button. SetupTutorial stores the popup ID and game state, sends every child
 * button to OnPopupClosed, sets the text and loads an optional animation prefab. Closing by a
 * button or the back button shows the hidden UI again, unpauses only if this popup paused, removes
 * it from the menu scene and tells the tutorial state. While the time scale is zero, Update
 * advances the animation by hand.
 */
using UnityEngine;

public class TutorialPopupScript : MonoBehaviour, MenuScene.IBackButton 
{
	/// <summary>
	/// Clip name looked up on the Animation found in the loaded prefab.
	/// </summary>
	private const string m_AnimationName = "Take 001";

	public UILabel m_TextLabel;
	public GameObject m_AnimationParent;

	private Animation m_Animation;
	private GameState_Tutorial m_TutorialGameState;

	/// <summary>
	/// Set only when this popup started the soft pause, so closing never lifts a pause that was
	/// already active.
	/// </summary>
	bool m_WePaused = false;
	
	/// <summary>
	/// Stays -1 until SetupTutorial gives the popup its ID.
	/// </summary>
	int m_iPopupID = -1;
	
	void OnEnable()
	{
		Pause();
	}
	
	void Update()
	{
		// With the time scale at zero the clip would not advance, so its time is pushed on by real
		// time each frame.
		if(Time.timeScale == 0.0f && m_Animation != null && m_Animation[m_AnimationName] != null )
		{
			m_Animation[m_AnimationName].time += RealTime.deltaTime;
		}
	}
	
	public void SetupTutorial(int id, string tutorialText, string animationPrefabName, GameState_Tutorial script)
	{
		m_iPopupID = id;

		m_TutorialGameState = script;

		UIButton[] buttons = GetComponentsInChildren<UIButton>();	
		if(buttons != null && buttons.Length > 0)
		{
			foreach(UIButton button in buttons)
			{
				// Bound by method name, so each child button closes the popup and the name must
				// match OnPopupClosed.
				button.onClick.Add(new EventDelegate(this, "OnPopupClosed"));	
			}
		}
		
		// Set up the text		
		if(m_TextLabel != null && TextMan.Instance != null)
		{
			m_TextLabel.text = TextMan.Instance.GetText(tutorialText);
		}
		
		// Add the animation, if there is one
		if(animationPrefabName.Length > 0)
		{
			// Loaded from Resources; on failure it logs and returns with the text already set, and
			// Update skips the missing animation.
			GameObject prefab = Resources.Load(animationPrefabName, typeof(GameObject)) as GameObject;
			if (prefab == null)
			{
				Log.ErrorOut("ERROR: CreatePrefab - could not create prefab (" + animationPrefabName + ")");
				return;
			}

			GameObject instantiatedPrefab = NGUITools.AddChild(m_AnimationParent, prefab);
			if (instantiatedPrefab == null)
			{
				Log.ErrorOut("ERROR: CreatePrefab - could not instantiate prefab (" + animationPrefabName + ")");
				return;
			}		
			
			m_Animation = instantiatedPrefab.GetComponentInChildren<Animation>();
		}	
		
	}
	
	void Pause()
	{
		// Pause the HudMan and the Ability bars
		if(HudMan.Instance != null && !HudMan.Instance.IsSoftPaused())
		{
			m_WePaused = true;
			HudMan.Instance.SoftPause();
		}
		
		if(AbilityBar.Instance != null)
		{
			AbilityBar.Instance.gameObject.SetActive(false);
		}
		
		if( AbilityGradientBar.Instance != null )
		{
			AbilityGradientBar.Instance.Hide();
		}
		
		if (PauseButtonHandler.Instance != null)
		{
			PauseButtonHandler.Instance.Hide();
		}
		
		// Hide Help Button
		if(HelpButton.instance != null)
		{
			HelpButton.instance.Hide();
		}
	}
	
	void Unpause()
	{
		// Unpause the HudMan and the Ability bars
		if(m_WePaused && HudMan.Instance != null)
		{
			// Only the pause depends on the flag; the other elements are shown again in every
			// case.
			HudMan.Instance.SoftUnPause();
		}
		
		if(AbilityBar.Instance != null)
		{
			AbilityBar.Instance.gameObject.SetActive(true);
		}
		if( AbilityGradientBar.Instance != null )
		{
			AbilityGradientBar.Instance.Show();
		}

		if (PauseButtonHandler.Instance != null)
		{
			PauseButtonHandler.Instance.Show();
		}

		// Show Help Button
		if(HelpButton.instance != null)
		{
			HelpButton.instance.Show();
		}
	}
	
	public void OnPopupClosed()
	{
		// Unpause the game
		Unpause();
		
		// Tell the menu scene about this
		if(MenuScene.Instance != null)
		{
			MenuScene.Instance.RemovePopupByID(m_iPopupID);
		}

		// Tell the game state that we've closed ourself
		if(m_TutorialGameState != null)
		{
			m_TutorialGameState.OnPopupClosed();
		}
	}

	/// <summary>
	/// The back button closes the popup the same way as its buttons.
	/// </summary>
	public void OnBackButton()
	{
		OnPopupClosed();
	}
}
