/*
 * Shows a localized help text on a child TextMesh and fades it out through FadeOutScript. The fade
 * starts as soon as the object starts (AutoFade) or when a Sheep-tagged collider enters its
 * trigger (Triggered).
 */
using UnityEngine;

public class InGameHelp : MonoBehaviour
{
    public enum FadeType
    {
        Triggered,
        AutoFade,
    }

    public FadeType m_FadeType;
    public string m_HelpTextID = string.Empty;

    private TextMesh m_TextMesh = null;
    private FadeOutScript m_FadeOutScript = null;

    private void Awake()
    {
        m_FadeOutScript = GetComponent<FadeOutScript>();
        m_TextMesh = GetComponentInChildren<TextMesh>();
        SetSortingLayer.SetLayer(gameObject, "Foreground", true);
    }

    private void Start()
    {
        SetText(m_HelpTextID);

        if (m_FadeType == FadeType.AutoFade)
        {
            StartFadeOut();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (m_FadeType == FadeType.Triggered && other.CompareTag("Sheep"))
        {
            StartFadeOut();
        }
    }

    /// <summary>
    /// If the TextMesh or the FadeOutScript component is missing, SetText and StartFadeOut do
    /// nothing.
    /// </summary>
    private void SetText(string textID)
    {
        if (m_TextMesh)
        {
            m_TextMesh.text = TextMan.Instance.GetText(textID);
        }
    }

    private void StartFadeOut()
    {
        if (m_FadeOutScript)
        {
            m_FadeOutScript.StartFade();
        }
    }
}
