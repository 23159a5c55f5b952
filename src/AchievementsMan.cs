using UnityEngine;
using FlockersPublic;

/// <summary>
/// Reports the player's achievements to the platform's game service through Social. Totals
/// (golden fleeces, hints, rewards) are reported as progress towards each achievement's target;
/// the level flags are reported the first time they are set in a level. Lives on a manager
/// object of the first scene and is kept across scenes.
/// </summary>
public class AchievementsMan : MonoBehaviour
{
	private struct Target
	{
		public string	m_ID;
		public int		m_Count;

		public Target(string id, int count)
		{
			m_ID = id;
			m_Count = count;
		}
	}

	private static readonly Target[] kGoldenFleeceTargets =
	{
		new Target(AchievementIDs.FirstGoldenFleece, 1),
		new Target(AchievementIDs.TenGoldenFleeces, 10),
		new Target(AchievementIDs.TwentyFiveGoldenFleeces, 25),
	};

	private static readonly Target[] kHintTargets =
	{
		new Target(AchievementIDs.FirstHint, 1),
		new Target(AchievementIDs.TenHints, 10),
	};

	private static readonly Target[] kRewardTargets =
	{
		new Target(AchievementIDs.FirstReward, 1),
		new Target(AchievementIDs.FiveRewards, 5),
		new Target(AchievementIDs.TenRewards, 10),
	};

	// Set during a level, cleared when a level starts or restarts.
	private bool m_SheepBuzzsawKilled = false;
	private bool m_SheepHitSwitch = false;

	private static AchievementsMan m_Instance = null;
	public static AchievementsMan Instance
	{
		get { return m_Instance; }
	}

	/// <summary>
	/// A sheep of this level has been killed by a buzzsaw; reported once a level, however many die.
	/// </summary>
	public bool SheepBuzzsawKilled
	{
		get { return m_SheepBuzzsawKilled; }
		set
		{
			if (value && !m_SheepBuzzsawKilled)
			{
				ReportProgress(AchievementIDs.SheepBuzzsawKilled, 100.0);
			}
			m_SheepBuzzsawKilled = value;
		}
	}

	/// <summary>
	/// A sheep of this level has hit a switch; set on every step the switch is held, reported
	/// once a level.
	/// </summary>
	public bool SheepHitSwitch
	{
		get { return m_SheepHitSwitch; }
		set
		{
			if (value && !m_SheepHitSwitch)
			{
				ReportProgress(AchievementIDs.SheepHitSwitch, 100.0);
			}
			m_SheepHitSwitch = value;
		}
	}

	void Awake()
	{
		if (m_Instance == null)
		{
			m_Instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Called once the player's sign-in to the game service has been tried: reports the totals
	/// the player already has, so that progress made while signed out reaches the service.
	/// </summary>
	public void Initialise()
	{
		Log.DebugOut("AchievementsMan::Initialise - signed in = " + Social.localUser.authenticated);
		if (PlayerProgressMan.Instance != null)
		{
			ReportTotalGoldenFleeceCollected(PlayerProgressMan.Instance.GetTotalGoldenFleeceCollected());
			ReportHintsUsed(PlayerProgressMan.Instance.GetTotalHintsUsed());
			ReportTotalRewardsUnlocked(PlayerProgressMan.Instance.GetTotalRewardsUnlocked());
		}
	}

	public void ReportHintsUsed(int totalHintsUsed)
	{
		ReportTotal(kHintTargets, totalHintsUsed);
	}

	public void ReportTotalGoldenFleeceCollected(int totalGoldenFleece)
	{
		ReportTotal(kGoldenFleeceTargets, totalGoldenFleece);
	}

	public void ReportTotalRewardsUnlocked(int totalRewards)
	{
		ReportTotal(kRewardTargets, totalRewards);
	}

	public void ResetLevelSpecificAchievementsFlags()
	{
		m_SheepBuzzsawKilled = false;
		m_SheepHitSwitch = false;
	}

	/// <summary>
	/// Progress is the share of each target reached, in percent up to 100; a total of nothing
	/// reports nothing.
	/// </summary>
	private void ReportTotal(Target[] targets, int total)
	{
		if (total <= 0)
		{
			return;
		}

		foreach (Target target in targets)
		{
			double progress = Mathf.Min(100.0f, 100.0f * total / target.m_Count);
			ReportProgress(target.m_ID, progress);
		}
	}

	private void ReportProgress(string achievementID, double progress)
	{
		Social.ReportProgress(achievementID, progress, (bool success) =>
		{
			Log.DebugOut("AchievementsMan::ReportProgress - " + achievementID + " at " + progress + "% " + (success ? "reported" : "failed"));
		});
	}
}
