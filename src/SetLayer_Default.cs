/*
 * Puts this object's particle renderer on the "Default" sorting layer once, at start.
 */
using UnityEngine;

public class SetLayer_Default : MonoBehaviour 
{
  void Start () 
  {
    particleSystem.renderer.sortingLayerName = "Default";
  }
}
