using UnityEngine;
using System.Collections;

public class Launcher : GameStateBase
{
	bool finished = false;
	float m_TargetWaitTime = 2f;

	IEnumerator GoToMainMenu()
	{
		// Wait for at least (default) 2 seconds before transitioning, to be able to see the splash screen.
		float timeToWait = m_TargetWaitTime - Time.timeSinceLevelLoad;
		// Time.timeSinceLevelLoad already includes the loading time, so a slow load waits less.
		// For example, 0.5s spent loading leaves a 1.5s wait, and a load longer than 2s waits
		// nothing.
		if (timeToWait < 0f)
		{
			timeToWait = 0f;
		}
		Log.DebugOut("Launcher - waiting " + timeToWait + " seconds");
		yield return new WaitForSeconds(timeToWait);
		// isComplete reports true only after this wait, and that is what lets the state manager
		// move on.
		finished = true;
	} 



	public override GameStateMan.GameStateTypesEnum GetStateType()
	{ return GameStateMan.GameStateTypesEnum.LaunchingApp; }
	public override void Begin()
	{
		base.Begin();
		StartCoroutine(GoToMainMenu());
	}
	public override bool isComplete()
	{ return finished; }
	public override void End()
	{ 
		base.End();
	}
}
