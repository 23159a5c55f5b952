using UnityEngine;

/// <summary>
/// Puts an object's renderers on a sorting layer, as the SetLayer_* components do for a particle
/// system's.
/// </summary>
public static class SetSortingLayer
{
	/// <summary>
	/// The object's own renderers, and those of all its children too when includeChildren is set.
	/// </summary>
	public static void SetLayer(GameObject target, string sortingLayerName, bool includeChildren = false)
	{
		if (target == null)
		{
			return;
		}

		Renderer[] renderers = includeChildren ? target.GetComponentsInChildren<Renderer>(true) : target.GetComponents<Renderer>();
		foreach (Renderer renderer in renderers)
		{
			renderer.sortingLayerName = sortingLayerName;
		}
	}
}
