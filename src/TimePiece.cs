/*
 * Drives a dial-style level timer. Each frame it turns a hand from the time left, and starts the
 * cog animation once the timer starts. When the hand reaches the target marker it swaps the marker
 * sprite and plays a sound, once. The State value only moves forward, so each of those events
 * fires one time. Paused particles emit only while the HUD is soft-paused and are stepped by hand
 * with real time. ToggleTimer forwards to the HUD soft pause but skips its first call.
 */
using UnityEngine;
using FlockersPublic;

public class TimePiece : MonoBehaviour 
{
	enum State {
		NotStarted,
		PreIndicator,
		PostIndicator,
	}
	// Timer is scaled by 0.5 because the rotation is 360 degrees for 720 degrees of timer
	const float m_fTimerScale = 0.5f;
	/// <summary>
	/// Angle in degrees for zero seconds left; a dial angle is this minus half the seconds, so 60 s
	/// left gives 75 - 30 = 45 degrees.
	/// </summary>
	const float m_fTimerBaseRot = 75;

	public GameObject rotatingObject;
	public GameObject targetTimeObject;
	UISprite m_TargetTimeSprite;
	public string m_TimePassedSpriteString = "HUD_TimerStarBrown";
	
	public ParticleSystem[] m_PausedParticles;

	State m_State;
	
	public AudioClip m_TimePassedAudio;

	public Animation m_CogAnimation;
	
	private bool bIgnoreFirst = true;
	
	bool m_Paused;
	
	// Use this for initialization
	void Start () 
	{	
		if( targetTimeObject != null && GameTimerMan.Instance != null )
		{
			// Places the marker where the hand will be once TargetTime seconds have been played;
			// with a limit of 120 and target 90 it sits at 75 - 30 * 0.5 = 60 degrees.
			float fRotation = m_fTimerBaseRot - (GameTimerMan.Instance.m_TimeLimit - GameTimerMan.Instance.m_TargetTime) * m_fTimerScale;
			targetTimeObject.transform.localRotation = Quaternion.Euler( 0, 0, fRotation );
		}	
		foreach( ParticleSystem particles in m_PausedParticles )
		{
			particles.enableEmission = HudMan.Instance.IsSoftPaused();
		}
		
		m_TargetTimeSprite = targetTimeObject.GetComponentInChildren<UISprite>();
		
		if( HudMan.Exists() )
		{
			m_Paused = HudMan.Instance.IsSoftPaused();
		}
	}

	void OnEnable()
	{
		// Replays only after Update has seen the timer start, so enabling before that leaves the
		// cogs still.
		if( m_State > State.NotStarted && m_CogAnimation != null && !m_CogAnimation.isPlaying )
		{
			m_CogAnimation.Play();
		}
	}

	// Update is called once per frame
	void Update() 
	{
		{
			if( rotatingObject != null && GameTimerMan.Instance != null )
			{
				float fRotation = m_fTimerBaseRot - GameTimerMan.Instance.GetTimeLeft() * m_fTimerScale;
				rotatingObject.transform.localRotation = Quaternion.Euler( 0, 0, fRotation );
			}
			
			// State only moves forward, so the cog animation is started a single time.
			if( m_State < State.PreIndicator && GameTimerMan.Instance.TimerStarted )
			{	
				if( m_CogAnimation != null )
				{
					m_CogAnimation.Play();
				}
				m_State = State.PreIndicator;
			}
			
			if( m_State < State.PostIndicator )
			{
				// Compares quaternion z parts, not angles; for a pure z rotation z is
				// sin(angle/2), which grows with the angle between -180 and 180, so this is true
				// once the hand has turned at least as far as the marker.
				if (rotatingObject.transform.localRotation.z >= targetTimeObject.transform.localRotation.z)
				{
					if( m_TargetTimeSprite != null && m_TimePassedSpriteString.Length > 0 )
					{
						m_TargetTimeSprite.spriteName = m_TimePassedSpriteString;
					}

					if( m_TimePassedAudio != null )
					{
						NGUITools.PlaySound(m_TimePassedAudio, 0.7f);
					}
	
					m_State = State.PostIndicator;
				}
			}
			
			// Emission is rewritten in the loop below each frame as well, so both follow the soft
			// pause.
			if( m_Paused != HudMan.Instance.IsSoftPaused() )
			{
				m_Paused = HudMan.Instance.IsSoftPaused();
				
				foreach( ParticleSystem particles in m_PausedParticles )
				{
					particles.enableEmission = m_Paused;
				}
			}
			
			foreach( ParticleSystem particles in m_PausedParticles )
			{
				particles.enableEmission = HudMan.Instance.IsSoftPaused();
				// Steps by real time so particles move when game time is stopped, and keeps
				// stepping after emission ends while particles are still alive so they can finish.
				if( particles.enableEmission || particles.particleCount > 0)
				{
					particles.Simulate(RealTime.deltaTime, false, false);
				}
			}
		}
	}
	
	public void ToggleTimer()
	{
		// The first call only clears the flag; each later call toggles the HUD soft pause if a HUD
		// exists.
		if( bIgnoreFirst )
		{
			bIgnoreFirst = false;
			return;
		}
		if (HudMan.Exists())
		{
			HudMan.Instance.ToggleSoftPause();
		}
	}
	
	public void Stop()
	{
		// Disabling stops Update, which freezes the hand and the target check.
		this.enabled = false;
		m_CogAnimation.Stop();
	}
}
