using UnityEngine;

/// <summary>
/// Answers for the level's interactive tutorials together: whether one of them is running (the
/// camera then leaves the view to it, and the player's pause toggle waits), and whether they let
/// the player choose an ability on the bar. One in each level scene.
/// </summary>
public class InteractiveTutorialMan : MonoBehaviour
{
    private static InteractiveTutorialMan m_Instance = null;
    public static InteractiveTutorialMan Instance
    {
        get { return m_Instance; }
    }

    private InteractiveTutorial[] m_Tutorials = new InteractiveTutorial[0];

    void Awake()
    {
        m_Instance = this;
    }

    void Start()
    {
        m_Tutorials = FindObjectsOfType<InteractiveTutorial>();
        Log.DebugOut("InteractiveTutorialMan - " + m_Tutorials.Length + " interactive tutorials in the level");
    }

    void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
        }
    }

    public bool IsTutorialActive()
    {
        foreach (InteractiveTutorial tutorial in m_Tutorials)
        {
            if (tutorial != null && tutorial.IsActive())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Every running tutorial must allow it; with none running the player may always choose.
    /// </summary>
    public bool CanAbilityBeSelected()
    {
        foreach (InteractiveTutorial tutorial in m_Tutorials)
        {
            if (tutorial != null && tutorial.IsActive() && !tutorial.CanAbilityBeSelected())
            {
                return false;
            }
        }
        return true;
    }
}
