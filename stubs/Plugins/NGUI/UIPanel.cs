// Stand-in for NGUI's UIPanel, and its UIDrawCall for the clipping kinds: a panel holds widgets
// with its own depth and alpha, and may clip them. Unclipped, it covers the screen.
using UnityEngine;

public class UIPanel : UIRect
{
    [SerializeField] private float mAlpha = 1f;
    [SerializeField] private int mDepth;
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public Transform cachedTransform
    {
        get { return transform; }
    }

    public GameObject cachedGameObject
    {
        get { return gameObject; }
    }

    // The screen, in the UI's units.
    internal override Vector2 halfSize
    {
        get
        {
            float adjustment = UIRoot.GetPixelSizeAdjustment(gameObject);
            return new Vector2(Screen.width * adjustment * 0.5f, Screen.height * adjustment * 0.5f);
        }
    }

    // Anchors move a panel; its size stays the screen's.
    protected override void ApplySides(float? left, float? right, float? bottom, float? top)
    {
        Vector3 pos = transform.localPosition;
        Vector2 half = halfSize;
        pos.x = Centre(left, right, half.x * Mathf.Abs(transform.localScale.x), pos.x);
        pos.y = Centre(bottom, top, half.y * Mathf.Abs(transform.localScale.y), pos.y);
        transform.localPosition = pos;
    }

    private static float Centre(float? min, float? max, float half, float current)
    {
        if (min.HasValue && max.HasValue)
            return (min.Value + max.Value) * 0.5f;
        if (min.HasValue)
            return min.Value + half;
        if (max.HasValue)
            return max.Value - half;
        return current;
    }
}

public static class UIDrawCall
{
    public enum Clipping
    {
        None,
        SoftClip,
    }
}
