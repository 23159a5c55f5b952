/*
 * Puts this object's particle renderer on the "Foreground" sorting layer once, at start.
 */
using UnityEngine;

public class SetLayer_Foreground : MonoBehaviour 
{
	void Start () 
	{
    particleSystem.renderer.sortingLayerName = "Foreground";
  }
}
