// Stand-in for NGUI's UICenterOnChild: on a scroll view's content, springs the scroll view's panel
// so that a given child sits at the panel's centre, along the axes that the scroll view moves on;
// after a drag, the child nearest the centre.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    public float springStrength = 8f;

    public void Recenter()
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (panel == null)
            return;
        Transform pt = panel.cachedTransform;
        UIScrollView view = panel.GetComponent<UIScrollView>();
        Transform nearest = null;
        float best = float.MaxValue;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeInHierarchy)
                continue;
            // Where the child is from the centre: its place in the panel, moved by the panel's.
            Vector3 offset = pt.InverseTransformPoint(child.position) + pt.localPosition;
            if (view != null && !view.canMoveHorizontally)
                offset.x = 0f;
            if (view != null && !view.canMoveVertically)
                offset.y = 0f;
            offset.z = 0f;
            if (offset.sqrMagnitude < best)
            {
                best = offset.sqrMagnitude;
                nearest = child;
            }
        }
        CenterOn(nearest);
    }

    public void CenterOn(Transform target)
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (panel == null || target == null)
            return;
        Transform pt = panel.cachedTransform;
        Vector3 pos = -pt.InverseTransformPoint(target.position);
        UIScrollView view = panel.GetComponent<UIScrollView>();
        if (view != null && !view.canMoveHorizontally)
            pos.x = pt.localPosition.x;
        if (view != null && !view.canMoveVertically)
            pos.y = pt.localPosition.y;
        pos.z = pt.localPosition.z;
        SpringPanel.Begin(panel.cachedGameObject, pos, springStrength);
    }
}
