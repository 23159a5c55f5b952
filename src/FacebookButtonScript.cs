/*
 * Once a second in unscaled time, asks OnlineAccountMan whether the player is logged in to
 * Facebook, and shows m_LoggedInObject only while logged in.
 */
using UnityEngine;

public class FacebookButtonScript : MonoBehaviour
{
	public GameObject m_LoggedInObject;
	private float m_TimeBetweenUpdates = 1.0f;
	private bool m_LoggedIn = false;
	private float m_TimeUntilNextUpdate = 0.0f;

	// Update is called once per frame
	void Update ()
	{
		m_TimeUntilNextUpdate -= RealTime.deltaTime;
		
		if(m_TimeUntilNextUpdate <= 0.0f)
		{				

			if(OnlineAccountMan.instance != null)
			{
				m_LoggedIn = OnlineAccountMan.instance.IsLoggedInToFacebook();
				UpdateTick();
			}
			
			// The timer resets even when no OnlineAccountMan exists.
			m_TimeUntilNextUpdate = m_TimeBetweenUpdates;
		}	
	}

	public void UpdateTick()
	{
		if(m_LoggedInObject != null)
		{
			m_LoggedInObject.SetActive(m_LoggedIn);
		}
	}
}
