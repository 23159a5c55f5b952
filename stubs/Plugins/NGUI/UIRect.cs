// Stand-in for NGUI's UIRect: what widgets and panels share, their alpha and their anchors. An
// anchored side follows a point of its target: `relative` of the way across the target's rect
// (a widget's or panel's), or the target's position when it has no rect, plus `absolute` units.
// Anchors are laid out on Start, every frame while any side has a target, and when asked.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;
        // The target's rect, found again by ResetAnchors.
        [NonSerialized] internal UIRect rect;

        public AnchorPoint(float relative)
        {
            this.relative = relative;
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public abstract float alpha { get; set; }

    // Half the rect's size in its own units; the rect is centred on its transform.
    internal abstract Vector2 halfSize { get; }

    // Moves (and, where it can, sizes) the rect to the given sides in its parent's space.
    // Each side is null when it is not anchored.
    protected abstract void ApplySides(float? left, float? right, float? bottom, float? top);

    private bool isAnchored
    {
        get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
    }

    private void Start()
    {
        ResetAndUpdateAnchors();
    }

    private void Update()
    {
        if (isAnchored)
            UpdateAnchors();
    }

    public void ResetAnchors()
    {
        foreach (AnchorPoint a in new[] { leftAnchor, rightAnchor, bottomAnchor, topAnchor })
            a.rect = a.target != null ? a.target.GetComponent<UIRect>() : null;
    }

    public void UpdateAnchors()
    {
        if (!isAnchored)
            return;
        ApplySides(Side(leftAnchor, true), Side(rightAnchor, true), Side(bottomAnchor, false), Side(topAnchor, false));
    }

    public void ResetAndUpdateAnchors()
    {
        ResetAnchors();
        UpdateAnchors();
    }

    // Ties all four sides to the target where they are now, so the rect keeps its place and size
    // relative to the target and follows it from then on.
    public void SetAnchor(Transform t)
    {
        float[] mine = Sides(this, transform.parent);
        foreach (AnchorPoint a in new[] { leftAnchor, rightAnchor, bottomAnchor, topAnchor })
            a.target = t;
        leftAnchor.relative = bottomAnchor.relative = 0f;
        rightAnchor.relative = topAnchor.relative = 1f;
        ResetAnchors();
        leftAnchor.absolute = Mathf.RoundToInt(mine[0] - (float)Side(leftAnchor, true) + leftAnchor.absolute);
        rightAnchor.absolute = Mathf.RoundToInt(mine[1] - (float)Side(rightAnchor, true) + rightAnchor.absolute);
        bottomAnchor.absolute = Mathf.RoundToInt(mine[2] - (float)Side(bottomAnchor, false) + bottomAnchor.absolute);
        topAnchor.absolute = Mathf.RoundToInt(mine[3] - (float)Side(topAnchor, false) + topAnchor.absolute);
        UpdateAnchors();
    }

    // Where an anchored side falls, in this rect's parent's space.
    private float? Side(AnchorPoint a, bool horizontal)
    {
        if (a.target == null)
            return null;
        float min, max;
        if (a.rect != null)
        {
            float[] s = Sides(a.rect, transform.parent);
            min = horizontal ? s[0] : s[2];
            max = horizontal ? s[1] : s[3];
        }
        else
        {
            Vector3 p = ToParent(a.target.position);
            min = max = horizontal ? p.x : p.y;
        }
        return Mathf.Lerp(min, max, a.relative) + a.absolute;
    }

    // A rect's left, right, bottom and top in the given space.
    private static float[] Sides(UIRect r, Transform space)
    {
        Vector2 half = r.halfSize;
        Vector3 bl = r.transform.TransformPoint(new Vector3(-half.x, -half.y, 0f));
        Vector3 tr = r.transform.TransformPoint(new Vector3(half.x, half.y, 0f));
        if (space != null)
        {
            bl = space.InverseTransformPoint(bl);
            tr = space.InverseTransformPoint(tr);
        }
        return new[] { Mathf.Min(bl.x, tr.x), Mathf.Max(bl.x, tr.x), Mathf.Min(bl.y, tr.y), Mathf.Max(bl.y, tr.y) };
    }

    private Vector3 ToParent(Vector3 world)
    {
        return transform.parent != null ? transform.parent.InverseTransformPoint(world) : world;
    }
}
