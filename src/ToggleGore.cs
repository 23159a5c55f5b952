/*
 * On click, flips the saved gore setting (1 is on; any other value, or none, counts as off), saves
 * it, and passes it to SheepMan if present.
 */
using UnityEngine;

public class ToggleGore : MonoBehaviour 
{	
	void OnClick() 
	{
		bool goreStatus;
		goreStatus = SaveData.GetInt("GoreStatus",0) == 1 ? true : false;
		goreStatus = !goreStatus;
		
		SaveData.SetInt("GoreStatus", goreStatus ? 1 : 0, true);
		
		if (SheepMan.Instance != null)
		{
			SheepMan.Instance.SetGoreStatus(goreStatus);
		}
	}
}
