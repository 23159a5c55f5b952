using UnityEngine;

/// <summary>
/// Game state for actual play; ends two seconds after time runs out or no sheep are left to spawn
/// or in play.
/// </summary>
[AddComponentMenu("Flockers/Game State/In Game")]
public class GameState_InGame : GameStateBase
{
  // State
  bool m_IsGameOver = false;
  bool m_ExitState = false;
  /// <summary>
  /// Delay in seconds between game over and leaving the state, counted only once game over is set.
  /// </summary>
  float m_ExitCountDownTimer = 2.0f;

  // Update is called once per frame
  void Update()
  {
    // If the game is over then count down to exit
    if (m_IsGameOver)
    {
      m_ExitCountDownTimer -= Time.deltaTime;
      if (m_ExitCountDownTimer <= 0.0f)
      {
        // Exit game state
        m_ExitState = true;
      }
      // Returning here keeps the results from being recorded more than once.
      return;
    }

    // Determine if game is over or not
    if ( GameTimerMan.Instance.GetTimeLeft() <= 0.0f )
    {
      m_IsGameOver = true;
    }
    // Both counts must be zero so sheep still waiting to spawn keep the level going.
    if (SheepMan.Instance.GetNumUnspawnedSheep() == 0 && SheepMan.Instance.GetNumInPlaySheep() == 0 )
    {
      m_IsGameOver = true;
    }

    // Has the game ended?
    if (m_IsGameOver)
    {
      // Write the player progress
      PlayerProgressMan.Instance.RecordLevelResults();

      // stop the time piece
      TimePiece timePiece = GameObject.FindObjectOfType<TimePiece>();
      if (timePiece != null)
      {
        timePiece.Stop();
      }
    }
  }

  override public GameStateMan.GameStateTypesEnum GetStateType() { return GameStateMan.GameStateTypesEnum.InGame; }

  override public void Begin()
  {
    base.Begin();

    // Clear all the previous shares
    ShareMan.Instance.ClearAllShares();
  }

  // Is this state complete
  public override bool isComplete()
  {
    return (m_ExitState);
  }

  public override void End()
  {
    base.End();
  }

}
