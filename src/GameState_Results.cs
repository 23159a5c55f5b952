using UnityEngine;

/// <summary>
/// Final game state; it opens the results menu and never finishes, so the manager stays on it.
/// </summary>
[AddComponentMenu("Flockers/Game State/Results")]
public class GameState_Results : GameStateBase
{
  override public GameStateMan.GameStateTypesEnum GetStateType() { return GameStateMan.GameStateTypesEnum.Results; }

  override public void Begin()
  {
    base.Begin();
 
    // Show results screen!
    MenuScene.Instance.CreateMenu("Menus/ResultsScreen", false);
  }

  // Is this state complete
  public override bool isComplete()
  {
    // NEVER complete, always open as an overlay. store state and provide button to return 
    return false;
  }

  public override void End()
  {
    base.End();
  }
}
