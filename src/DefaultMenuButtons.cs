/*
 * Keeps one of its child DefaultMenuButtons highlighted by button type and remembers the previous
 * one. DelayedHighlightButton holds the change back until the attached UITransition reports shown,
 * using a coroutine that polls the state. Coming back from a pause while GameCenter is highlighted
 * restores the previous highlight.
 */
using UnityEngine;
using System.Collections;

public class DefaultMenuButtons : MonoBehaviour
{
	private DefaultMenuButton[] m_MenuButtons = null;
	private DefaultMenuButton.ButtonType m_CurrentHighlighted = DefaultMenuButton.ButtonType.Unknown;
	private DefaultMenuButton.ButtonType m_PreviousButton = DefaultMenuButton.ButtonType.Unknown;
	private UITransition m_TransitionScript = null;
	private DefaultMenuButton.ButtonType m_PendingButtonHighlight = DefaultMenuButton.ButtonType.Unknown;

	private void Awake()
	{
		m_MenuButtons = GetComponentsInChildren<DefaultMenuButton>();
		m_TransitionScript = GetComponent<UITransition>();
	}

	private void OnApplicationPause(bool paused)
	{
		if(m_CurrentHighlighted == DefaultMenuButton.ButtonType.GameCenter && paused == false && MenuScene.Instance != null)
		{
			ActivateButton(m_PreviousButton);
		}
	}

	public void ActivateButton(DefaultMenuButton.ButtonType buttonType)
	{
		// Activating the current type again does nothing, which also keeps m_PreviousButton from
		// being overwritten with that same type.
		if(m_CurrentHighlighted == buttonType)
		{
			return;
		}

		if(m_MenuButtons != null)
		{
			foreach(DefaultMenuButton button in m_MenuButtons)
			{
				if(button != null)
				{
					if(button.m_ButtonType == m_CurrentHighlighted)
					{
						button.SetHighlight(false);
					}

					if(button.m_ButtonType == buttonType)
					{
						button.SetHighlight(true);
					}
				}
			}
		}

		m_PreviousButton = m_CurrentHighlighted;
		m_CurrentHighlighted = buttonType;
	}

	public void DelayedHighlightButton(DefaultMenuButton.ButtonType buttonType)
	{

		if(m_TransitionScript != null && m_TransitionScript.m_TransitionState != UITransition.TransitionState.kPS_Shown)
		{
			// Only the first pending request starts the coroutine; later calls just replace the
			// pending type, so the last request wins.
			if(m_PendingButtonHighlight == DefaultMenuButton.ButtonType.Unknown)
			{
				StartCoroutine("DelayHighlight");
			}
			
			m_PendingButtonHighlight = buttonType;
		}
		else
		{
			ActivateButton(buttonType);
		}
	}

	private System.Collections.IEnumerator DelayHighlight()
	{
		if(m_TransitionScript != null)
		{
			while(m_TransitionScript.m_TransitionState != UITransition.TransitionState.kPS_Shown)
			{
				// Checks again every showSpeed seconds until the transition is shown.
				yield return new WaitForSeconds(m_TransitionScript.showSpeed);
			}
		
			ActivateButton(m_PendingButtonHighlight);
			// Resetting to Unknown lets the next delayed request start a new coroutine.
			m_PendingButtonHighlight = DefaultMenuButton.ButtonType.Unknown;
		}
	}
}
