// Stand-in for NGUI's UIButtonScale: while enabled, its object grows to `pressed` times its
// starting scale while held down and goes back when let go.
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
    public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);

    private Vector3 mScale;
    private bool mStarted;

    private void Start()
    {
        mStarted = true;
        mScale = transform.localScale;
    }

    private void OnPress(bool isPressed)
    {
        if (enabled && mStarted)
            transform.localScale = isPressed ? Vector3.Scale(mScale, pressed) : mScale;
    }
}
