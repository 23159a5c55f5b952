using UnityEngine;

/// <summary>
/// The HUD's score bar: its fill (a gradient sprite) grows with the sheep saved, full at the
/// level's sheep target (the sheep star). Shown with the ability bar once play is set up, hidden
/// under popups and on the results screen. Lives in the AbilityBar scene, and starts hidden.
/// </summary>
public class AbilityGradientBar : MonoBehaviour
{
    [Tooltip("The fill, stretched from the bar's left as the sheep are saved")]
    public UIWidget m_Fill;
    [Tooltip("The fill's width when the sheep target is reached")]
    public int m_FullWidth = 200;

    private static AbilityGradientBar m_Instance = null;
    public static AbilityGradientBar Instance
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

    void Update()
    {
        if (m_Fill == null || SheepMan.Instance == null)
        {
            return;
        }

        int target = LevelMan.GetSheepForStar(SaveData.GetInt("CurrentLevel", -1));
        float fraction = target > 0 ? Mathf.Clamp01((float)SheepMan.Instance.GetNumSavedSheep() / target) : 0.0f;
        m_Fill.width = Mathf.RoundToInt(m_FullWidth * fraction);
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
