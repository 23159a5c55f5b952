using UnityEngine;

/// <summary>
/// Plays the flock's sounds: each sheep reports the states it enters and one of that state's clips
/// is played through this object's AudioSource. States without clips are silent. One per level
/// scene.
/// </summary>
public class SheepAudio : MonoBehaviour
{
	[Header("Clips, one picked at random per event")]
	public AudioClip[] m_FallingClips;
	public AudioClip[] m_JumpingClips;
	public AudioClip[] m_SuperSheepFlyUpClips;
	public AudioClip[] m_DeadClips;
	[Range(0.0f, 1.0f)]
	public float m_Volume = 1.0f;

	private static SheepAudio m_Instance = null;
	public static SheepAudio Instance { get { return m_Instance; } }

	private AudioSource m_Audio;

	void Awake()
	{
		m_Instance = this;

		m_Audio = GetComponent<AudioSource>();
		if (m_Audio == null)
		{
			m_Audio = gameObject.AddComponent<AudioSource>();
			m_Audio.playOnAwake = false;
			m_Audio.loop = false;
		}
	}

	void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	public void SheepEvent(Sheep.State state)
	{
		AudioClip[] clips = null;
		switch (state)
		{
			case Sheep.State.Falling:			clips = m_FallingClips;			break;
			case Sheep.State.Jumping:			clips = m_JumpingClips;			break;
			case Sheep.State.SuperSheepFlyUp:	clips = m_SuperSheepFlyUpClips;	break;
			case Sheep.State.Dead:				clips = m_DeadClips;			break;
		}

		if (clips == null || clips.Length == 0)
		{
			return;
		}

		// One shots overlap, so several sheep can be heard at once.
		AudioClip clip = clips[Random.Range(0, clips.Length)];
		if (clip != null)
		{
			m_Audio.PlayOneShot(clip, m_Volume);
		}
	}
}
