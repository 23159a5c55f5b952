// Stand-in for NGUI's UIWidget: a rectangle of the UI with a depth, a size and a colour. Nothing is
// drawn; the widget keeps its data and its place, as the game's scripts read and set them.
using UnityEngine;

public class UIWidget : UIRect
{
    [SerializeField] private Color mColor = Color.white;
    [SerializeField] private int mDepth;
    [SerializeField] private int mWidth = 100;
    [SerializeField] private int mHeight = 100;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = Mathf.Max(value, 0); }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = Mathf.Max(value, 0); }
    }

    internal override Vector2 halfSize
    {
        get { return new Vector2(mWidth * 0.5f, mHeight * 0.5f); }
    }

    // NGUI rebuilds the widget's geometry after this; here nothing is drawn, so there is nothing
    // to rebuild.
    public void MarkAsChanged()
    {
    }

    // A side anchored alone moves the widget; two opposite sides also size it.
    protected override void ApplySides(float? left, float? right, float? bottom, float? top)
    {
        Vector3 pos = transform.localPosition;
        Vector3 scale = transform.localScale;
        Place(left, right, scale.x, ref pos.x, ref mWidth);
        Place(bottom, top, scale.y, ref pos.y, ref mHeight);
        transform.localPosition = pos;
    }

    private static void Place(float? min, float? max, float scale, ref float centre, ref int size)
    {
        float half = size * 0.5f * Mathf.Abs(scale);
        if (min.HasValue && max.HasValue)
        {
            centre = (min.Value + max.Value) * 0.5f;
            if (scale != 0f)
                size = Mathf.Max(Mathf.RoundToInt((max.Value - min.Value) / Mathf.Abs(scale)), 0);
        }
        else if (min.HasValue)
            centre = min.Value + half;
        else if (max.HasValue)
            centre = max.Value - half;
    }
}
