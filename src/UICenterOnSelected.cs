using UnityEngine;

/// <summary>
/// Attach to buttons in a grid or table.
/// </summary>

[AddComponentMenu("Flockers/Grid Item/Center grid item on selected")]
public class UICenterOnSelected : MonoBehaviour
{
	bool theObjectIsSelected = false;
	void Update ()
	{
		if(UICamera.selectedObject == gameObject) 
		{
	    	// Centres once on becoming selected, not every frame while it stays selected.
	    	if(!theObjectIsSelected)
			{
				CenterMe();
				theObjectIsSelected = true;
			}
		}
		else 
		{
			theObjectIsSelected = false;
    	}
	}
	
	private void CenterMe()
	{
		// Grab the scroll view -- we must have this
		UICenterOnChild centrescript = NGUITools.FindInParents<UICenterOnChild>(gameObject);
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		
		// If we have a center on child, use that
		if(centrescript != null)
		{
			if(centrescript.enabled)
			{
				centrescript.CenterOn(transform);
			}
		}
		// Otherwise, default to center on child
		else if ( panel != null && panel.clipping != UIDrawCall.Clipping.None)
		{
			// A clipped panel without a UIScrollView is centred on both axes.
			UIScrollView so = panel.GetComponent<UIScrollView>();
			
			// Transition to the specified position
			Vector3 center = -panel.cachedTransform.InverseTransformPoint(transform.position);
			if ( so != null && !so.canMoveHorizontally) 
				center.x = panel.cachedTransform.localPosition.x;
			if ( so != null && !so.canMoveVertically)
				center.y = panel.cachedTransform.localPosition.y;
			
			// Spring strength 6 sets how fast the panel settles.
			SpringPanel.Begin(panel.cachedGameObject, center, 6f);
		}
	}
}
