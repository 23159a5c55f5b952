using UnityEngine;

/// <summary>
/// Game state that shows a tutorial popup and waits for it to close.
/// </summary>
[AddComponentMenu("Flockers/Game State/Tutorial")]
public class GameState_Tutorial : GameStateBase
{
  // Custom data
  public string m_TutorialText = string.Empty;
  public string m_TutorialAnimationName = string.Empty;

  // Member vars
  bool m_bStateFinished = false;

  // Member functions

  // Called when the poup is closed
  public void OnPopupClosed()
  {
    // Back to the start
    m_bStateFinished = true;
  }

  // Overrides
  override public GameStateMan.GameStateTypesEnum GetStateType() { return GameStateMan.GameStateTypesEnum.Tutorial; }

  override public void Begin()
  {
    base.Begin();

    // If there is no tutorial then leave
    if (m_TutorialAnimationName.Length <= 0)
    {
      m_bStateFinished = true;
      return;
    }

    // Add tutorial message into the scene
    if (MenuScene.Instance != null)
    {
      // Create the tutorial popup
      int popupIndex = MenuScene.Instance.CreatePopup("Popups/TutorialPopup");
      // If the popup or its script cannot be made, nothing sets the finished flag and the state
      // never completes.
      if (popupIndex != -1)
      {
        // Data to be sent through to the popup
        GameObject tutorialPopup = MenuScene.Instance.GetPopupObject(popupIndex);
        if (tutorialPopup != null)
        {
          TutorialPopupScript popupScript = tutorialPopup.GetComponentInChildren<TutorialPopupScript>();
          if (popupScript != null)
          {
            // Set the tutorial text and animation name
            popupScript.SetupTutorial(popupIndex, m_TutorialText, m_TutorialAnimationName, this);
          }
        }
      }
    }
    else
    {
      // Without a menu scene there is nowhere to show the popup, so the state finishes.
      OnPopupClosed();
    }
  }

  // Is this state complete
  public override bool isComplete()
  {
    return (m_bStateFinished);
  }

  public override void End()
  {
    base.End();
  }
}
