/*
 * Drives an egg-timer HUD clock. It scrolls a texture to show time used and positions a marker at
 * the target time, switching its sprite and playing a sound once played time reaches the target.
 * Cogs spin at per-cog speeds, and a flip animation turns the timer round once when the timer
 * starts. Update first syncs paused particles with the HUD soft pause, then runs the timer,
 * target, flip and cog steps in that order, only if GameTimerMan exists. Particles and the flip
 * use real time, so they move while the game is paused; the cogs use game time and stop while
 * paused.
 */
using UnityEngine;
using FlockersPublic;

public class TimePiece2 : MonoBehaviour 
{
	/// <summary>
	/// Texture offset range: 0 is shown with all the time left and MaxYOffset once none is left.
	/// </summary>
	const float MaxYOffset = 0.379f;
	const float MinYOffset = 0.0f;
	/// <summary>
	/// Seconds of real time held in a wait state before the next turn.
	/// </summary>
	const float TimerAnimWaitLength = 0.5f;

	/// <summary>
	/// Init moves to Rotate, which ends in Done; Wait leads to Rotate2, which ends in Done or, if
	/// paused, Wait2 and then back to Rotate.
	/// </summary>
	enum AnimState
	{
		Init,
		Rotate,
		Rotate2,
		Wait,
		Wait2,
		Done,
	}

	public MeshRenderer m_EggTimerMesh;
	public Transform m_EggTimerBackground;
	
	public UISprite m_TargetTimeSprite;
	public string m_PassedTargetTimeSpriteName;
	public AudioClip m_TimePassedAudio;
	
	public ParticleSystem[] m_PausedParticles;
	public Transform[] m_RotatingCogs;
	/// <summary>
	/// Degrees per second for each cog, read in step with m_RotatingCogs, so it needs at least as
	/// many entries.
	/// </summary>
	public float[] m_CogRotationSpeed;
	
	/// <summary>
	/// Degrees per real second for the flip; from the starting 180 degrees, 180 more at 350 takes
	/// about 0.51 s.
	/// </summary>
	public float m_TimerRotationSpeed = 350.0f;

	private bool m_PassedTargetTime;

	private Vector2 m_TextureOffset;
	private bool m_Paused;

	private AnimState m_TimerAnimState;
	private float m_AnimTimer;

	// Use this for initialization
	void Start()
	{
		m_TextureOffset.Set(0.0f, MaxYOffset);

		// Target as a fraction of the limit, clamped to 0..1; a target of 90 with a limit of 120
		// gives 0.75.
		float percent = Mathf.Clamp01(GameTimerMan.Instance.m_TargetTime / GameTimerMan.Instance.m_TimeLimit);

		// Both anchors get one relative value, pinning the marker at 1 - percent along its anchor
		// target, so 0.75 places it at 0.25.
		m_TargetTimeSprite.bottomAnchor.relative = 1.0f - percent;
		m_TargetTimeSprite.topAnchor.relative = 1.0f - percent;
		m_PassedTargetTime = false;

		m_TimerAnimState = AnimState.Init;

		// Timer starts upside down; the flip turns it on to 360, where it is reset to 0.
		Quaternion q = Quaternion.Euler(0.0f, 0.0f, 180.0f);
		m_EggTimerBackground.localRotation = q;
		m_EggTimerMesh.transform.localRotation = q;

		foreach (ParticleSystem particles in m_PausedParticles)
		{
			particles.enableEmission = HudMan.Instance.IsSoftPaused();
		}
		
		if (HudMan.Exists())
		{
			m_Paused = HudMan.Instance.IsSoftPaused();
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if (m_Paused != HudMan.Instance.IsSoftPaused())
		{
			m_Paused = HudMan.Instance.IsSoftPaused();
			
			foreach (ParticleSystem particles in m_PausedParticles)
			{
				particles.enableEmission = m_Paused;
			}
		}
		
		foreach (ParticleSystem particles in m_PausedParticles)
		{
			particles.enableEmission = HudMan.Instance.IsSoftPaused();
			if( particles.enableEmission || particles.particleCount > 0)
			{
				particles.Simulate(RealTime.deltaTime, false, false);
			}
		}

		if (GameTimerMan.Instance != null)
		{
			UpdateTimer();
			UpdateTargetSprite();
			UpdateTimerAnim();

			UpdateCogsAnim();
		}
	}

	void UpdateTimer()
	{		
		if(m_EggTimerMesh != null)
		{
			// Fraction of time remaining, capped at 1; 30 s left of 120 gives 0.25 and an offset
			// of 0.379 - 0.09475 = 0.28425.
			float fraction = GameTimerMan.Instance.GetTimeLeft() / GameTimerMan.Instance.m_TimeLimit;
			if (fraction > 1.0f)
			{
				fraction = 1.0f;
			}
			
			m_TextureOffset.y = MaxYOffset - (fraction * MaxYOffset);
		}
		else
		{
			m_TextureOffset.y = MaxYOffset;
		}

		m_EggTimerMesh.renderer.material.mainTextureOffset = m_TextureOffset;
	}

	void UpdateTargetSprite()
	{
		// The flag limits the sprite swap and sound to the first frame the target is reached.
		if (!m_PassedTargetTime && GameTimerMan.Instance.GetTimePlayed() >= GameTimerMan.Instance.m_TargetTime)
		{
			if (m_TargetTimeSprite != null)
			{
				m_TargetTimeSprite.spriteName = m_PassedTargetTimeSpriteName;
			}
			
			if (m_TimePassedAudio != null)
			{
				NGUITools.PlaySound(m_TimePassedAudio, .7f);
			}
			
			m_PassedTargetTime = true;
		}
	}

	void UpdateCogsAnim()
	{
		if (GameTimerMan.Instance.TimerStarted && !m_Paused)
		{
			for (int i = 0; i < m_RotatingCogs.Length; ++i)
			{
				// Uses game time, so the cogs also slow or stop with the time scale.
				float rotation = m_CogRotationSpeed[i] * Time.deltaTime;
				m_RotatingCogs[i].localRotation *= Quaternion.Euler (0.0f, 0.0f, rotation);
			}
		}
	}

	void UpdateTimerAnim()
	{
		if (GameTimerMan.Instance.TimerStarted)
		{
			switch(m_TimerAnimState)
			{
			case AnimState.Init:
				m_TimerAnimState = AnimState.Rotate;
				break;
				
			case AnimState.Rotate:
			{
				Vector3 euler = m_EggTimerBackground.localEulerAngles;
				// Adds real-time degrees to the angle read back; once it reaches 360 it snaps to 0
				// and the flip stops.
				euler.z += m_TimerRotationSpeed * RealTime.deltaTime;
				
				if (euler.z >= 360.0f)
				{
					euler.z = 0.0f;
					m_TimerAnimState = AnimState.Done;
				}
				
				Quaternion rot = Quaternion.Euler(euler);
				m_EggTimerBackground.localRotation = rot;
				m_EggTimerMesh.transform.localRotation = rot;
				break;
			}
			case AnimState.Rotate2:
				{
					Vector3 euler = m_EggTimerBackground.localEulerAngles;
					euler.z += m_TimerRotationSpeed * RealTime.deltaTime;
					
							
					if (euler.z >= 360.0f)
					{
						euler.z = 0.0f;

						// If the game is paused at the end of a turn, it waits half a second of
						// real time and then turns again.
						if (!m_Paused)
						{
							m_TimerAnimState = AnimState.Done;						 
						}
						else
						{
							m_TimerAnimState = AnimState.Wait2;
							// Stores an absolute real-time deadline for the wait states to compare
							// against.
							m_AnimTimer = RealTime.time + TimerAnimWaitLength;
						}

					}
					
					Quaternion rot = Quaternion.Euler(euler);
					m_EggTimerBackground.localRotation = rot;
					m_EggTimerMesh.transform.localRotation = rot;
				}
				break;
				
			case AnimState.Wait:
				if(RealTime.time > m_AnimTimer)
				{
					m_TimerAnimState = AnimState.Rotate2;
				}
				break;

			case AnimState.Wait2:
				if(RealTime.time > m_AnimTimer)
				{
					m_TimerAnimState = AnimState.Rotate;
				}
				break;
				
			// Done is left only through Start, which resets the state to Init.
			case AnimState.Done:
				break;
			}
		}
	}
}
