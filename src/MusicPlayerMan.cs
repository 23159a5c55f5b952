using UnityEngine;

/// <summary>
/// Plays the game's music on its own AudioSource and keeps the music and sound settings between
/// runs (in SaveData). The music plays while it is started, not paused and switched on; turning
/// the sound off silences everything else (the listener's volume), which the music ignores.
/// Lives on a manager object of the first scene and is kept across scenes.
/// </summary>
public class MusicPlayerMan : MonoBehaviour
{
	private const string kMusicStatusKey = "MusicStatus";
	private const string kSoundStatusKey = "SoundStatus";

	public AudioClip m_Music;		// The game's music, looped

	private AudioSource m_Source;
	private bool m_Started = false;		// Between StartMusic and StopMusic
	private bool m_Paused = false;
	private bool m_SourcePaused = false;	// The source holds its place to carry on from

	// Set from anywhere, and taken up by the player once its time has come.
	private static AudioClip ms_PendingMusic = null;
	private static float ms_PendingMusicTime = 0.0f;

	private static MusicPlayerMan m_Instance = null;
	public static MusicPlayerMan Instance
	{
		get { return m_Instance; }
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
			return;
		}

		m_Source = GetComponent<AudioSource>();
		if (m_Source == null)
		{
			m_Source = gameObject.AddComponent<AudioSource>();
		}
		m_Source.loop = true;
		m_Source.ignoreListenerVolume = true;

		ApplySoundSetting();
	}

	void Start()
	{
		// A copy that is on its way out (see Awake) leaves the music to the first one.
		if (m_Instance == this)
		{
			StartMusic();
		}
	}

	void Update()
	{
		if (m_Instance == this && ms_PendingMusic != null && Time.realtimeSinceStartup >= ms_PendingMusicTime)
		{
			Log.DebugOut("MusicPlayerMan - switching to " + ms_PendingMusic.name);
			m_Source.Stop();
			m_SourcePaused = false;
			m_Source.clip = ms_PendingMusic;
			ms_PendingMusic = null;
			UpdateSource();
		}
	}

	public bool IsMusicOn()
	{
		return SaveData.GetInt(kMusicStatusKey, 1) != 0;
	}

	public bool IsSoundOn()
	{
		return SaveData.GetInt(kSoundStatusKey, 1) != 0;
	}

	public void ToggleMusic()
	{
		SaveData.SetInt(kMusicStatusKey, IsMusicOn() ? 0 : 1, true);
		Log.DebugOut("MusicPlayerMan::ToggleMusic - music on = " + IsMusicOn());
		UpdateSource();
	}

	public void ToggleSound()
	{
		SaveData.SetInt(kSoundStatusKey, IsSoundOn() ? 0 : 1, true);
		Log.DebugOut("MusicPlayerMan::ToggleSound - sound on = " + IsSoundOn());
		ApplySoundSetting();
	}

	/// <summary>
	/// Plays the game's music from the start, unless it is already the music started; any other
	/// music that was switched to (SetPendingMusic) is left for it.
	/// </summary>
	public void StartMusic()
	{
		if (m_Source.clip != m_Music || !m_Started)
		{
			m_Source.Stop();
			m_SourcePaused = false;
			m_Source.clip = m_Music;
		}
		m_Started = true;
		UpdateSource();
	}

	public void StopMusic()
	{
		m_Started = false;
		m_Source.Stop();
		m_SourcePaused = false;
	}

	public void Pause(bool pause)
	{
		m_Paused = pause;
		UpdateSource();
	}

	public void Unpause()
	{
		Pause(false);
	}

	/// <summary>
	/// The music that the player switches to once delay seconds have passed (real time); null
	/// takes back a switch that has not happened yet.
	/// </summary>
	public static void SetPendingMusic(AudioClip music, float delay)
	{
		ms_PendingMusic = music;
		ms_PendingMusicTime = Time.realtimeSinceStartup + delay;
	}

	/// <summary>
	/// Plays or holds the source as the settings say; a held source carries on from where it was.
	/// </summary>
	private void UpdateSource()
	{
		bool shouldPlay = m_Started && !m_Paused && IsMusicOn() && m_Source.clip != null;
		if (shouldPlay && !m_Source.isPlaying)
		{
			Log.DebugOut("MusicPlayerMan - playing " + m_Source.clip.name);
			if (m_SourcePaused)
			{
				m_Source.UnPause();
			}
			else
			{
				m_Source.Play();
			}
			m_SourcePaused = false;
		}
		else if (!shouldPlay && m_Source.isPlaying)
		{
			Log.DebugOut("MusicPlayerMan - holding " + m_Source.clip.name);
			m_Source.Pause();
			m_SourcePaused = true;
		}
	}

	private void ApplySoundSetting()
	{
		AudioListener.volume = IsSoundOn() ? 1.0f : 0.0f;
	}
}
