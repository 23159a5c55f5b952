/*
 * All three methods have empty bodies, so the component does nothing.
 */
using UnityEngine;

public class TempSwitchControl : MonoBehaviour
{
	void Start()
	{
	}
	
	public void Switch()
	{
	}		
	
	private void UpdateSprite()
	{
	}
}
