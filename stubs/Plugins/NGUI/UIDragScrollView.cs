// Stand-in for NGUI's UIDragScrollView: an object that drags its scroll view (the nearest one
// above it) when a finger drags it, and lets the scroll view settle when the finger lifts.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
    private void OnPress(bool pressed)
    {
        UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (view != null)
            view.Press(pressed);
    }

    private void OnDrag(Vector2 delta)
    {
        UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (view != null)
            view.Drag(delta);
    }
}
