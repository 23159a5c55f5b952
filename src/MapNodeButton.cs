/*
 * Forwards a click to the nearest MapNode among this object's parents.
 */
using UnityEngine;

public class MapNodeButton : MonoBehaviour
{
    public void OnClicked()
    {
        MapNode node = NGUITools.FindInParents<MapNode>(gameObject);
        if(node != null)
        {
            node.OnClick();
        }
    }
}
