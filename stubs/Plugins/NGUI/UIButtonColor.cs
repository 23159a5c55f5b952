// Stand-in for NGUI's UIButtonColor: a pressable thing whose state tints the widget on its object:
// its default colour (the widget's own, taken when first needed), pressed while held, the
// disabled colour while it can't be used.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Pressed,
        Disabled,
    }

    public Color pressed = new Color(0.7f, 0.7f, 0.7f, 1f);
    public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    private State mState = State.Normal;
    private Color mDefaultColor;
    private bool mInitDone;

    public State state
    {
        get { return mState; }
        set { SetState(value); }
    }

    public Color defaultColor
    {
        get
        {
            Init();
            return mDefaultColor;
        }
    }

    public virtual bool isEnabled
    {
        get { return enabled; }
        set { enabled = value; }
    }

    private void Init()
    {
        if (mInitDone)
            return;
        mInitDone = true;
        UIWidget widget = GetComponent<UIWidget>();
        mDefaultColor = widget != null ? widget.color : Color.white;
    }

    protected virtual void SetState(State value)
    {
        Init();
        mState = value;
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
            widget.color = value == State.Pressed ? pressed : value == State.Disabled ? disabledColor : mDefaultColor;
    }

    private void OnPress(bool isPressed)
    {
        if (isEnabled)
            SetState(isPressed ? State.Pressed : State.Normal);
    }
}
