using UnityEngine;

public abstract class GameStateBase : MonoBehaviour {
    /// <summary>
    /// Hides the stage on load so it stays inactive until Begin is called.
    /// </summary>
    private void Awake() {
        gameObject.SetActive(false);
    }

    public virtual void Begin() {
        gameObject.SetActive(true);
        Log.DebugOut("GameStateBase: Start game state " + ToString());
    }

    public virtual void End() {
        gameObject.SetActive(false);
        Log.DebugOut("GameStateBase: End game state " + ToString());
    }

    public abstract GameStateMan.GameStateTypesEnum GetStateType();

    public abstract bool isComplete();
}
