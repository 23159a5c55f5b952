using UnityEngine;

/// <summary>
/// Holds the HUD's pause button (its PauseButton opens the pause popup): shown once play is set
/// up, hidden under popups and on the results screen. Lives in the AbilityBar scene, and starts
/// hidden.
/// </summary>
public class PauseButtonHandler : MonoBehaviour
{
    private static PauseButtonHandler m_Instance = null;
    public static PauseButtonHandler Instance
    {
        get { return m_Instance; }
    }

    void Awake()
    {
        m_Instance = this;
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
