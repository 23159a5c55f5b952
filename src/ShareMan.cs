using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the things the player can share on Facebook after a level (e.g. having beaten a
/// friend's score), each worth a wool reward once posted. The share popup walks them from the
/// first; a share posted is removed and its reward given, one closed is kept for another go until
/// the next level begins. Not a scene object: it exists from its first use.
/// </summary>
public class ShareMan
{
	public struct ShareInfo
	{
		public string	m_RewardID;		// The game event the post is rewarded through, e.g. "social_brag_friend"
		public int		m_RewardAmount;	// Wool given for the post; from the app config's value for the reward ID
		public string	m_SpriteName;	// Shown in the share popup
		public string	m_Description;	// Shown in the share popup and posted
		public string	m_Title;		// The post's title
		public string	m_Link;			// The post's link: the game's page in the store
		public string	m_FriendID;		// The friend the post is about, or empty
	}

	private const int		kDefaultBragReward		= 100;
	private const string	kBeatenFriendSprite		= "Share_BeatenFriend";

	private List<ShareInfo>	m_Shares = new List<ShareInfo>();
	private int				m_CurrentShare = 0;

	private static ShareMan m_Instance = null;
	public static ShareMan Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new ShareMan();
			}
			return m_Instance;
		}
	}

	public int GetNumSharesAvailable()
	{
		return m_Shares.Count;
	}

	/// <summary>
	/// Starts the walk through the shares again; null when there are none.
	/// </summary>
	public ShareInfo? GetFirstShare()
	{
		m_CurrentShare = 0;
		return GetCurrentShare();
	}

	/// <summary>
	/// Moves on to the share after the current one; null once past the last.
	/// </summary>
	public ShareInfo? GetNextShare()
	{
		if (m_CurrentShare < m_Shares.Count)
		{
			m_CurrentShare++;
		}
		return GetCurrentShare();
	}

	public void ClearAllShares()
	{
		m_Shares.Clear();
		m_CurrentShare = 0;
	}

	/// <summary>
	/// Posts the current share through the player's Facebook account. On success its reward is
	/// given and it is removed, and the callback gets the share that now comes next (null when
	/// none is left); on failure the callback gets the same share, to try again.
	/// </summary>
	public void ShareCurrentToFacebook(Action<bool, ShareInfo?> callback)
	{
		ShareInfo? current = GetCurrentShare();
		if (current == null || OnlineAccountMan.instance == null)
		{
			Log.DebugOut("ShareMan::ShareCurrentToFacebook - nothing to share now");
			if (callback != null)
			{
				callback(false, current);
			}
			return;
		}

		ShareInfo share = current.Value;
		Log.DebugOut("ShareMan::ShareCurrentToFacebook - sharing " + share.m_RewardID);
		OnlineAccountMan.instance.ShareToFacebook(share, (int responseCode, string responseText) =>
		{
			bool success = (responseCode == OnlineDefs.RequestStatus.Success);
			Log.DebugOut("ShareMan::ShareCurrentToFacebook - response " + responseCode + " " + responseText);

			if (success)
			{
				// The shares may have been cleared while the post was on its way; only a share
				// still held is removed.
				int index = m_Shares.IndexOf(share);
				if (index >= 0)
				{
					m_Shares.RemoveAt(index);
					if (index < m_CurrentShare)
					{
						m_CurrentShare--;
					}
				}
				EventMan.OnPostedToFacebook(share.m_RewardID, share.m_RewardAmount);
			}

			if (callback != null)
			{
				callback(success, GetCurrentShare());
			}
		});
	}

	/// <summary>
	/// The player has beaten a friend's score on a level: a brag worth the reward that the app
	/// config gives for rewardID. A friend already bragged about is not added twice.
	/// </summary>
	public void RegisterBeatenFriendsScore(string rewardID, string friendID, string levelName)
	{
		foreach (ShareInfo existing in m_Shares)
		{
			if (existing.m_RewardID == rewardID && existing.m_FriendID == friendID)
			{
				return;
			}
		}

		string friendName = string.Empty;
		if (OnlineAccountMan.instance != null)
		{
			foreach (OnlineUserProfile friend in OnlineAccountMan.instance.friends)
			{
				if (friend.id == friendID)
				{
					friendName = friend.name;
					break;
				}
			}
		}

		string description = TextMan.Instance.GetText("FEText.ShareBeatenFriend");
		description = TextMan.Instance.SearchReplace(description, "friendname", friendName);
		description = TextMan.Instance.SearchReplace(description, "levelname", levelName ?? string.Empty);

		ShareInfo share = new ShareInfo();
		share.m_RewardID = rewardID;
		share.m_RewardAmount = AppConfigData.Instance.GetInt(rewardID, kDefaultBragReward);
		share.m_SpriteName = kBeatenFriendSprite;
		share.m_Description = description;
		share.m_Title = TextMan.Instance.GetText("FEText.ShareBeatenFriendTitle");
		share.m_Link = AppConfigData.Instance.GetStoreLink(AppConfigData.StoreLinkType.Store);
		share.m_FriendID = friendID ?? string.Empty;
		m_Shares.Add(share);

		Log.DebugOut("ShareMan::RegisterBeatenFriendsScore - beat " + friendID + " on " + levelName + ", " + m_Shares.Count + " shares");
	}

	private ShareInfo? GetCurrentShare()
	{
		if (m_CurrentShare >= 0 && m_CurrentShare < m_Shares.Count)
		{
			return m_Shares[m_CurrentShare];
		}
		return null;
	}
}
