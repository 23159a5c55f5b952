// Stand-in for NGUI's UIScrollView: the panel that it is on scrolls its content along the axes
// that its movement allows. A finger's drag moves the panel with it; when the finger lifts after
// a drag, a UICenterOnChild in the content centres the child nearest the middle.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
    }

    public Movement movement = Movement.Horizontal;

    public bool canMoveHorizontally
    {
        get { return movement != Movement.Vertical; }
    }

    public bool canMoveVertically
    {
        get { return movement != Movement.Horizontal; }
    }

    private bool mDragged;

    public void Press(bool pressed)
    {
        SpringPanel spring = GetComponent<SpringPanel>();
        if (pressed && spring != null)
            spring.enabled = false;
        UICenterOnChild centre = GetComponentInChildren<UICenterOnChild>();
        if (!pressed && mDragged && centre != null)
            centre.Recenter();
        mDragged = false;
    }

    // The delta is in the UI's units.
    public void Drag(Vector2 delta)
    {
        mDragged = true;
        Vector3 pos = transform.localPosition;
        if (canMoveHorizontally)
            pos.x += delta.x;
        if (canMoveVertically)
            pos.y += delta.y;
        transform.localPosition = pos;
    }
}
