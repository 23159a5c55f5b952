/*
 * Asks for the ids of friends with progress on one level and cycles a UserViewer through them. The
 * object is visible only while its node is shown and friends exist. SetLevel must run before
 * Start, because Start sends the request with the stored level number, and Refresh sends it again.
 * The callback swaps in the new list, shows the first friend and schedules the next switch; a null
 * or empty result hides the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapScreenFreindController : MonoBehaviour {

	private const float kCycleTimer = 3.0f;
	private const float kCycleRand = 1.0f;
	private float m_currentTimer = 0.0f;

	private int m_levelNumber;

	List<string> m_friendIds = new List<string>();
    int m_currentFriendIdx = 0;
    UserViewer m_userView;

    bool m_NodeShown = false;

    public void Show()
    {
        m_NodeShown = true;

        // If no friends are known yet, the object stays hidden; because m_NodeShown is now set,
        // the callback can show it later.
        if(m_friendIds != null && m_friendIds.Count > 0)
        {
            gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        m_NodeShown = false;
        gameObject.SetActive(false);
    }

	void Start () {
        m_userView = gameObject.GetComponent<UserViewer>();
        gameObject.SetActive(false);
		OnlineAccountMan.instance.GetFriendsProgress(m_levelNumber, GetFriendsCallback);
	}
	
	// Update is called once per frame
	void Update () {
		// With one friend there is nothing to cycle.
		if(m_friendIds.Count > 1 && Time.time > m_currentTimer)
        {
            m_currentFriendIdx = (m_currentFriendIdx + 1) % m_friendIds.Count;
            if(m_userView != null)
            {
                m_userView.SetUser(m_friendIds[m_currentFriendIdx]);
            }
            // The next switch comes 3 to 4 seconds from now: kCycleTimer plus a random extra of up
            // to kCycleRand.
            m_currentTimer = Time.time + kCycleTimer + UnityEngine.Random.Range(0, kCycleRand);
        }
	}

	public void SetLevel(int levelNumber)
	{
		m_levelNumber = levelNumber;
	}

	public void Refresh()
	{
		OnlineAccountMan.instance.GetFriendsProgress(m_levelNumber, GetFriendsCallback);
	}

	void GetFriendsCallback(List<string> friends)
	{
		if(friends != null && friends.Count > 0)
		{
            if(m_NodeShown)
            {
                gameObject.SetActive(true);
            }
            m_friendIds = friends;
            if(m_userView != null)
            {
                m_userView.SetUser(m_friendIds[0]);
            }
            m_currentFriendIdx = 0;
            m_currentTimer = Time.time + kCycleTimer + UnityEngine.Random.Range(0, kCycleRand);
		}
		else
		{
            gameObject.SetActive(false);
            m_friendIds = null;
            if(m_userView != null)
            {
                m_userView.SetToUnknownUser(UserViewer.UserType.NoUser1);
            }
		}
	}
}
