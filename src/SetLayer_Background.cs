/*
 * Puts this object's particle renderer on the "Background" sorting layer once, at start.
 */
using UnityEngine;

public class SetLayer_Background : MonoBehaviour 
{
	void Start () 
	{
		particleSystem.renderer.sortingLayerName = "Background";
	}
}
