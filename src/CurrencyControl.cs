/*
 * Shows the wool balance on a child label, rolling the shown number toward the real balance
 * instead of jumping to it. All instances share the static target, shown value, timer and
 * accumulator. Update polls the balance every timeBetweenUpdates seconds, sets a rate that closes
 * the gap in m_Duration seconds, and saves the shown value so a later scene starts from it.
 */
using UnityEngine;

public class CurrencyControl : MonoBehaviour
{
	[Tooltip("This is how often to check the number of stars the player has")]
	public static float timeBetweenUpdates = 2.5f;
	[Tooltip("The amount to change per second when rolling towards the target value")]
	public static float m_RollRate = 1000.0f;
	[Tooltip("The length of time that the rolling should take")]
	public static float m_Duration = 2.0f;
	private static float m_fTimeSinceLastUpdate = 0.0f;
	private static int m_iLastFrameTimed = -1;
	private UILabel m_WoolLabel;
	private static int m_WoolAmount = 0;
	private static int m_WoolAmountShown = 0;
	private static float m_fAccumulator = 0f;

	private void OnEnable()
	{
		if(VirtualCurrencyMan.Instance != null)
		{
			m_WoolAmount = VirtualCurrencyMan.Instance.GetBalance();
		}

		// Zero counts as unset, so the saved displayed value is restored; a real shown value of
		// zero also triggers this reload.
		if(m_WoolAmountShown == 0)
		{
			m_WoolAmountShown = SaveData.GetInt("WoolControlDisplayedValue", 0);
		}

		m_WoolLabel = GetComponentInChildren<UILabel>();
		UpdateLabelText();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The timer is shared, so it advances once a frame however many counters are enabled.
		if(m_iLastFrameTimed != Time.frameCount)
		{
			m_iLastFrameTimed = Time.frameCount;
			m_fTimeSinceLastUpdate += RealTime.deltaTime;
		}
		
		if(m_fTimeSinceLastUpdate >= timeBetweenUpdates)
		{
			m_fTimeSinceLastUpdate -= timeBetweenUpdates;
			
			if(VirtualCurrencyMan.Instance != null)
			{
				m_WoolAmount = VirtualCurrencyMan.Instance.GetBalance();
				// Example: shown 400, balance 1400, duration 2 gives 500 per second, so the gap
				// closes in about two seconds.
				m_RollRate = (1.0f / m_Duration) * Mathf.Abs(m_WoolAmount - m_WoolAmountShown);
			}			
		}	

		// Rolling pauses while a popup is open.
		if(!MenuScene.IsAPopupActive() && m_WoolAmountShown != m_WoolAmount)
		{
			RollTowardsTarget();
			SaveData.SetInt("WoolControlDisplayedValue", m_WoolAmountShown, false);
		}
	}

	/// <summary>
	/// Setting the timer to the full interval makes the next Update recompute the roll rate from
	/// the new balance.
	/// </summary>
	public static void ForceUpdateBalance()
	{
		m_WoolAmount = VirtualCurrencyMan.Instance.GetBalance();
		m_fTimeSinceLastUpdate = CurrencyControl.timeBetweenUpdates;
	}
	
	private void RollTowardsTarget()
	{
		m_fAccumulator += m_RollRate * RealTime.deltaTime;

		if(m_fAccumulator >= 1f)
		{
			// Only whole units move, and the fraction stays in the accumulator. At 500 per second
			// with 0.016 second frames, 8.0 is added, so 8 units move.
			int iAmountToRollBy = (int)Mathf.Floor(m_fAccumulator);
			m_fAccumulator -= iAmountToRollBy;

			if(m_WoolAmount - m_WoolAmountShown > 0)
			{
				m_WoolAmountShown += iAmountToRollBy;
				if(m_WoolAmountShown > m_WoolAmount)
				{
					m_WoolAmountShown = m_WoolAmount;
				}		
			}
			else
			{
				m_WoolAmountShown -= iAmountToRollBy;
				if(m_WoolAmountShown < m_WoolAmount)
				{
					m_WoolAmountShown = m_WoolAmount;
				}		
			}
		}

		UpdateLabelText();
	}
	
	private void UpdateLabelText()
	{
		if(m_WoolLabel != null)
		{
			m_WoolLabel.text = string.Format("{0:n0}", m_WoolAmountShown);
		}
	}
}
