/*
 * Fades the UIPanel on this object, or the UIWidget when there is no panel, between full alpha and
 * hideAlpha. Show and Hide only set a target alpha and a state flag. Update then steps alpha
 * toward that target each frame, and on arrival it swaps Showing for Shown or Hiding for Hidden.
 */
using System;
using UnityEngine;

[AddComponentMenu("Flockers/Frontend/Setup/Hide on Popup")]
public class HidePanel : MonoBehaviour
{
    [Range(0.01f,2)]
    [Tooltip("How long it takes to transition when hiding")] public float hideTime = 0.22f;
    [Range(0.01f,2)]
    [Tooltip("How long it takes to transition when hiding")] public float showTime = 0.22f;
    [Range(0,0.99f)][Tooltip("What alpha value it should go to when hiding")] public float hideAlpha;

    private UIPanel m_MyPanel = null;
    private UIWidget m_MyWidget = null;
    /// <summary>
    /// Hiding and Showing mark a fade in progress, and Hidden and Shown mark where it ended.
    /// ShowFlags and HideFlags group each pair so that Show and Hide can test or clear both at
    /// once.
    /// </summary>
    private enum HidePanelFlags : uint {
        Hidden=1<<0,
        Hiding=1<<1,
        Shown=1<<2,
        Showing=1<<3,
        ShowFlags = Showing|Shown,
        HideFlags = Hiding|Hidden
    }
    private FlagsHelper m_HidePanelStatus = new FlagsHelper((uint)HidePanelFlags.Shown);
    private float m_TargetAlphaValue;

    private void Awake()
    {

    }

    void Start()
    {

        m_MyPanel = gameObject.GetComponent<UIPanel>();
        // The panel takes precedence, and if neither component exists Update does nothing.
        if(m_MyPanel == null)
        {
            m_MyWidget = gameObject.GetComponent<UIWidget>();
        }

    }

    void Update()
    {
        if((m_MyPanel != null || m_MyWidget != null) && (m_HidePanelStatus.IsFlagSet((uint)HidePanelFlags.Showing) ||  m_HidePanelStatus.IsFlagSet((uint)HidePanelFlags.Hiding)))
        {
            //we are animating either showing or hiding the pop up

            float currentAlpha;
            if (m_MyPanel != null)
                currentAlpha = m_MyPanel.alpha;
            else
                currentAlpha = m_MyWidget.alpha;

            // NGUI's RealTime is unscaled, so fades still run when Time.timeScale is changed.
            float deltaAlpha = RealTime.deltaTime;
            float range = 1-hideAlpha;

            if (m_HidePanelStatus.IsFlagSet((uint)HidePanelFlags.Hiding))
            {
                // The step is scaled by the alpha range, so a full fade takes hideTime or showTime
                // seconds. For example, hideAlpha 0.2 and hideTime 0.22 give a rate of 0.8/0.22 ≈
                // 3.64 alpha per second, which covers the range in 0.22 s.
                deltaAlpha *= (1/hideTime)*range;
            }
            else
                deltaAlpha *= (1/showTime)*range;

            // When one step would reach or pass the target, alpha snaps to the target and the
            // state becomes the end state. Otherwise alpha moves by one step.
            if (m_HidePanelStatus.IsFlagSet((uint)HidePanelFlags.Hiding))
            {
                //hiding the panel, reducing alpha
                if (deltaAlpha >= (currentAlpha - m_TargetAlphaValue))
                {
                    currentAlpha = m_TargetAlphaValue;
                    m_HidePanelStatus.ClearFlag((uint)HidePanelFlags.Hiding);
                    m_HidePanelStatus.SetFlag((uint)HidePanelFlags.Hidden);
                } else
                {
                    currentAlpha -= deltaAlpha;
                }
            } else if (m_HidePanelStatus.IsFlagSet((uint)HidePanelFlags.Showing))
            {
                if (deltaAlpha >= (m_TargetAlphaValue - currentAlpha))
                {
                    currentAlpha = m_TargetAlphaValue;
                    m_HidePanelStatus.ClearFlag((uint)HidePanelFlags.Showing);
                    m_HidePanelStatus.SetFlag((uint)HidePanelFlags.Shown);
                } else
                {
                    currentAlpha += deltaAlpha;
                }
            }
            if (m_MyPanel != null)
                m_MyPanel.alpha = currentAlpha;
            else
                m_MyWidget.alpha = currentAlpha;

        }

    }
    public void Show()
    {
        // The early return means repeated calls do not reset the state. Otherwise the fade starts
        // from the current alpha, so a Show during a Hide reverses the fade midway.
        if (m_HidePanelStatus.IsFlagSet((uint)HidePanelFlags.ShowFlags))
            return;

        m_TargetAlphaValue = 1f;
        m_HidePanelStatus.ClearFlag((uint)HidePanelFlags.HideFlags);
        m_HidePanelStatus.SetFlag((uint)HidePanelFlags.Showing);
  }

    public void Hide()
    {
        if (m_HidePanelStatus.IsFlagSet((uint)HidePanelFlags.HideFlags))
            return;

        // The fade ends at hideAlpha, not at zero.
        m_TargetAlphaValue = hideAlpha;
        m_HidePanelStatus.ClearFlag((uint)HidePanelFlags.ShowFlags);
        m_HidePanelStatus.SetFlag((uint)HidePanelFlags.Hiding);
    }
}
