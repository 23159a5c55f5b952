// Stand-in for NGUI's UICenterOnChild: on a scroll view's content, springs the scroll view's panel
// so that a given child sits at the panel's centre, along the axes that the scroll view moves on.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    public float springStrength = 8f;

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
