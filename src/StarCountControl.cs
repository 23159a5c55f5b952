/*
 * Shows "collected / available" stars and rolls the shown collected count toward the real total
 * rather than jumping to it. Most state is static, so every instance shares the same targets,
 * shown values and timers. Update re-reads the totals every timeBetweenUpdates seconds, sets a
 * roll rate that closes the gap over m_Duration, and steps the count only while no popup is open.
 * The save-data event snaps the display to the real total at once.
 */
using UnityEngine;

public class StarCountControl : MonoBehaviour
{
	[Tooltip( "This is how often to check the number of stars the player has" )]
	public static float timeBetweenUpdates = 2.5f;
	
	[Tooltip( "The amount to change per second when rolling towards the target value" )]
	public float m_RollRate = 1.0f;
	
	[Tooltip( "The length of time that the rolling should take" )]
	public static float m_Duration = 2.0f;

	private static float	m_fTimeSinceLastUpdate;
	
	private UILabel			m_StarsLabel;
	private TweenScale		m_StarSpriteTween;

	private static int		m_iStarsCollected;
	private static int		m_iStarsCollectedShown;
	
	private static int		m_iStarsAvailable;
	private static int		m_iStarsAvailableShown;
	
	/// <summary>
	/// Fractional stars owed by the roll; whole stars are taken out of it as they build up.
	/// </summary>
	private static float	m_fAccumulator;
	/// <summary>
	/// Countdown to the next replay of the star sprite pulse while rolling.
	/// </summary>
	private static float	m_fTimeUntilNextAnimation;

	void Awake()
	{
		EventMan.m_SaveDataUpdatedEvent += ImmediateUpdateStars;
	}
	
	void OnDestroy()
	{
		EventMan.m_SaveDataUpdatedEvent -= ImmediateUpdateStars;
	}
	
	
	//----------------------------
	// OnEnable
	//
	//	
	private void OnEnable()
	{
		if ( PlayerProgressMan.Instance != null )
		{
			m_iStarsCollected = PlayerProgressMan.Instance.GetTotalStars();
		}			

		// The shown value is restored from the saved display value only while the shared static is
		// still 0, as on a first enable.
		if ( m_iStarsCollectedShown == 0 )
		{
			m_iStarsCollectedShown	= SaveData.GetInt( "StarControlDisplayedValue", 0 );
		}			

		if ( m_iStarsAvailable == 0 )
		{
			m_iStarsAvailable		= LevelMan.GetTotalAvailableStars();
			// The shown available count matches the total at once, so no change is pending.
			m_iStarsAvailableShown = m_iStarsAvailable;
		}	

		m_StarsLabel = GetComponentInChildren<UILabel>();
		
		m_StarSpriteTween = GetComponentInChildren< TweenScale >();
		
		// The tween stays off until a roll replays it.
		m_StarSpriteTween.enabled = false;		
		
		UpdateLabelText();
	}
	
	
	//----------------------------
	// Update
	//
	//
	private void Update()
	{
		m_fTimeSinceLastUpdate += RealTime.deltaTime;
		
		if ( m_fTimeSinceLastUpdate >= timeBetweenUpdates )
		{
			// Subtracting rather than zeroing keeps any overshoot, so the checks keep a steady
			// cadence.
			m_fTimeSinceLastUpdate = m_fTimeSinceLastUpdate - timeBetweenUpdates;
			
			if ( PlayerProgressMan.Instance != null )
			{
				m_iStarsCollected = PlayerProgressMan.Instance.GetTotalStars();
				
				m_iStarsAvailable = LevelMan.GetTotalAvailableStars();
				
				// Worked example: collected 30, shown 20 and m_Duration 2 give a rate of 5 stars
				// per second, so the 10-star gap closes in about 2 seconds.
				m_RollRate = ( 1.0f / m_Duration ) * Mathf.Abs( m_iStarsCollected - m_iStarsCollectedShown );
			}
		}
		
		//	Update the stars earned
		if ( MenuScene.IsAPopupActive() == false )
		{
			if ( m_iStarsCollectedShown != m_iStarsCollected )
			{			
				RollTowardsTarget();
				
				//	Only want to save out the stars earned
				SaveData.SetInt( "StarControlDisplayedValue", m_iStarsCollectedShown, false );
				
				m_fTimeUntilNextAnimation -= RealTime.deltaTime;
				
				if ( m_fTimeUntilNextAnimation <= 0.0f )
				{
					if ( m_StarSpriteTween != null )
					{
						m_StarSpriteTween.ResetToBeginning();
						
						m_StarSpriteTween.PlayForward();
					}
					
					// The replay interval equals the tween's length, so the pulse repeats back to
					// back during the roll.
					m_fTimeUntilNextAnimation = m_StarSpriteTween.duration;
				}
			}
			else if ( m_iStarsAvailable != m_iStarsAvailableShown )
			{
				m_iStarsAvailableShown = m_iStarsAvailable;
				
				UpdateLabelText();
			}			
		}
	}

	
	//--------------------------
	//RollTowardsTarget
	//
	//
	private void RollTowardsTarget()
	{			
		// Worked example: at rate 5 and 60 frames per second, about 0.083 is added per frame, so
		// one star is added roughly every 12 frames. The clamps stop the shown value passing the
		// target in either direction.
		m_fAccumulator += m_RollRate * RealTime.deltaTime;
		
		if ( m_fAccumulator >= 1.0f )
		{
			int updateAmount = (int)Mathf.Floor( m_fAccumulator );
			
			m_fAccumulator -= updateAmount;
			
			if ( ( m_iStarsCollected - m_iStarsCollectedShown ) > 0 )
			{
				m_iStarsCollectedShown += updateAmount;

				if ( m_iStarsCollectedShown > m_iStarsCollected )
				{
					m_iStarsCollectedShown = m_iStarsCollected;
				}			
			}
			else
			{
				m_iStarsCollectedShown -= updateAmount;
				
				if ( m_iStarsCollectedShown < m_iStarsCollected )
				{
					m_iStarsCollectedShown = m_iStarsCollected;
				}
			}
		}
		
		UpdateLabelText();
	}
	
	//----------------------------
	// UpdateLabelText
	//
	//
	private void UpdateLabelText()
	{
		if ( m_StarsLabel != null )
		{
			m_StarsLabel.text = string.Format("{0} / {1}", m_iStarsCollectedShown, m_iStarsAvailableShown );
		}
		
	}
	
	//--------------------------
	//ImmediateUpdateStars
	//
	// 
	public void ImmediateUpdateStars()
	{		
		// Unlike Update, this skips the roll and shows the real total immediately.
		m_iStarsCollected					= PlayerProgressMan.Instance.GetTotalStars();
		
		m_iStarsCollectedShown				= m_iStarsCollected;
		
		SaveData.SetInt( "StarControlDisplayedValue", m_iStarsCollectedShown, false );		
		
		m_iStarsAvailable					= LevelMan.GetTotalAvailableStars();
		
		// Setting the timer to the full interval makes the next Update re-read the totals and
		// reset the roll rate.
		m_fTimeSinceLastUpdate				= timeBetweenUpdates;
		
		UpdateLabelText();
	}
}
