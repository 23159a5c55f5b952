/*
 * Plays an intro camera move as one game-state step: Begin starts the CameraPathMover on this
 * object if it is enabled, isComplete waits until it stops playing, and End stops it if it is
 * still playing and drops the reference.
 */
using UnityEngine;

[AddComponentMenu("Flockers/Game State/Intro Camera")]
public class GameState_IntroCamera : GameStateBase
{
  // Camera mover
  private CameraPathMover m_cameraMover = null;

  override public GameStateMan.GameStateTypesEnum GetStateType() { return GameStateMan.GameStateTypesEnum.IntroCamera; }

  override public void Begin()
  {
    base.Begin();

    // Find camera mover
    m_cameraMover = GetComponent<CameraPathMover>();
    if (m_cameraMover != null && m_cameraMover.enabled )
    {
      // start the camera moving
      m_cameraMover.play();
    }
  }

  // Is this state complete
  public override bool isComplete()
  {
    bool bComplete = false;
    // With no mover found, the step reports complete at once rather than holding up the state
    // sequence.
    if (m_cameraMover)
    {
      bComplete = (m_cameraMover.isPlaying() == false);
    }
    else
    {
      bComplete = true;
    }

    return (bComplete);
  }

  public override void End()
  {
    base.End();
    if (m_cameraMover != null)
    {
      if ( m_cameraMover.isPlaying() )
      {
        m_cameraMover.stop();
      }

      m_cameraMover = null;
    }
  }
}
