using UnityEngine;

public abstract class GameStateBase : MonoBehaviour {
    private bool m_Begun;

    /// <summary>
    /// Hides the stage on load so it stays inactive until Begin is called; a stage that first
    /// wakes as Begin activates it stays active.
    /// </summary>
    private void Awake() {
        if (!m_Begun)
            gameObject.SetActive(false);
    }

    public virtual void Begin() {
        m_Begun = true;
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
