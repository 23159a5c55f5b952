using UnityEngine;
using System.Collections;

public class FrontendPreloader : GameStateBase
{
	public GameObject m_LoadingAnimation = null;
	public GameObject[] m_ObjectsToHide = new GameObject[0];
	private bool m_bFinished = false;
	
	public override GameStateMan.GameStateTypesEnum GetStateType()
	{
		return GameStateMan.GameStateTypesEnum.Preload;
	}
	
	public override void Begin()
	{
		base.Begin();

		// Every entry must be assigned or this throws.
		for(int i = 0; i < m_ObjectsToHide.Length; ++i)
		{
			m_ObjectsToHide[i].SetActive(false);
		}

		m_LoadingAnimation.SetActive(true);
		
		StartCoroutine(LoadMap());
	}
	
	private IEnumerator LoadMap()
	{
		// We need to give everything in the scene a sec to update and then atart getting our data stuff
		yield return new WaitForSeconds(2.0f);
		if(MapMan.instance != null)
		{
			MapMan.instance.PreloadMenu(true);
			// Waits a frame at a time until the map menu exists; isComplete stays false until
			// then.
			while(MapMan.instance.GetMenu() == null)
			{
				yield return null;
			}
		}
		
		m_bFinished = true;
	}
	
	public override bool isComplete()
	{
		return m_bFinished;
	}
	
	public override void End()
	{
		base.End();
	}
}
