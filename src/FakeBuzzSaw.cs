/*
 * Spins the object about its Z axis every frame by RotationSpeed times SpeedMultiplier degrees per
 * second; a negative multiplier reverses the spin.
 */
using UnityEngine;

public class FakeBuzzSaw : MonoBehaviour 
{
  [Range (-10, 10)]
  public int SpeedMultiplier;

  [Range(0, 200)]
  public float RotationSpeed;

  void Start () 
  {
    UpdateRotation();
  }
  
  void Update () 
  {
    UpdateRotation();
  }

  private void UpdateRotation()
  {
    transform.Rotate(RotationSpeed * SpeedMultiplier * Vector3.back * Time.deltaTime);
  }
}
