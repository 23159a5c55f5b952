using UnityEngine;

/// <summary>
/// The level's HUD state: the soft pause, which stops the game's scaled time (the sheep, the
/// timer) while the HUD, menus and tutorials go on in real time, and whether the camera may follow
/// the player's drags or the HUD has the touch. One in each level scene.
/// </summary>
public class HudMan : MonoBehaviour
{
    private static HudMan m_Instance = null;
    public static HudMan Instance
    {
        get { return m_Instance; }
    }

    public static bool Exists()
    {
        return m_Instance != null;
    }

    private bool m_SoftPaused = false;
    private bool m_HudInUse = false;
    private bool m_ResetCameraPan = false;

    void Awake()
    {
        m_Instance = this;
    }

    void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
            // A level left while soft paused must not leave the next scene stopped
            if (m_SoftPaused)
            {
                Time.timeScale = 1.0f;
            }
        }
    }

    void Update()
    {
        // The camera reads these in its LateUpdate, after the HUD has taken this frame's input
        bool hudInUse = AbilityBar.Instance != null && AbilityBar.Instance.IsHudBeingUsed();
        m_ResetCameraPan = hudInUse && !m_HudInUse;
        m_HudInUse = hudInUse;
    }

    public bool IsSoftPaused()
    {
        return m_SoftPaused;
    }

    public void SoftPause()
    {
        if (!m_SoftPaused)
        {
            Log.DebugOut("HudMan::SoftPause");
        }
        m_SoftPaused = true;
        Time.timeScale = 0.0f;
    }

    /// <summary>
    /// Also puts back the normal speed of time after the results screen slowed it.
    /// </summary>
    public void SoftUnPause()
    {
        if (m_SoftPaused)
        {
            Log.DebugOut("HudMan::SoftUnPause");
        }
        m_SoftPaused = false;
        Time.timeScale = 1.0f;
    }

    /// <summary>
    /// The player's own pause (the time piece). It does nothing while an interactive tutorial
    /// holds the game.
    /// </summary>
    public void ToggleSoftPause()
    {
        if (InteractiveTutorialMan.Instance != null && InteractiveTutorialMan.Instance.IsTutorialActive())
        {
            return;
        }

        if (m_SoftPaused)
        {
            SoftUnPause();
        }
        else
        {
            SoftPause();
        }
    }

    /// <summary>
    /// Not while the ability bar has the player's touch: a drag then aims the chosen ability.
    /// </summary>
    public bool CanCameraPan()
    {
        return !m_HudInUse;
    }

    /// <summary>
    /// True on the frame the ability bar takes the touch, so a pan still under way stops where
    /// the camera is instead of carrying on afterwards.
    /// </summary>
    public bool ShouldResetCameraPan()
    {
        return m_ResetCameraPan;
    }
}
