// Stand-in for the engine's audio: clips, sources with their play state, and the listener's
// volume; no sound. A source plays its clip in real time (the time scale does not slow it), at
// its pitch, until the clip's length has passed or, looping, until it is stopped or paused.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // Seconds; a view gives it as the clip's <m_Length>.
        [SerializeField] internal float m_Length;

        internal AudioClip()
        {
        }

        public float length
        {
            get { return m_Length; }
        }
    }

    public class AudioListener : Behaviour
    {
        // The volume of everything heard, 0 to 1.
        public static float volume = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        // Whether the listener's volume leaves this source alone (as the music's does).
        public bool ignoreListenerVolume;
        [SerializeField] private float m_Pitch = 1f;
        private bool m_Playing;
        private bool m_Paused;
        // Seconds into the clip, as of the real time m_Clock.
        private float m_Position;
        private float m_Clock;
        // The real time at which the last one-shot ends.
        private float m_OneShotsEnd;

        public float pitch
        {
            get { return m_Pitch; }
            set
            {
                CatchUp();
                m_Pitch = value;
            }
        }

        public bool isPlaying
        {
            get
            {
                CatchUp();
                return m_Playing || Time.realtimeSinceStartup < m_OneShotsEnd;
            }
        }

        private void CatchUp()
        {
            float now = Time.realtimeSinceStartup;
            if (m_Playing)
            {
                m_Position += (now - m_Clock) * Mathf.Abs(m_Pitch);
                float length = clip != null ? clip.length : 0f;
                if (loop && length > 0f)
                    m_Position %= length;
                else if (m_Position >= length)
                {
                    m_Playing = false;
                    m_Position = 0f;
                }
            }
            m_Clock = now;
        }

        private bool CanPlay()
        {
            if (isActiveAndEnabled)
                return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        public void Play()
        {
            if (!CanPlay() || clip == null)
                return;
            m_Playing = true;
            m_Paused = false;
            m_Position = 0f;
            m_Clock = Time.realtimeSinceStartup;
        }

        // Holds the clip where it is, for UnPause to carry on from.
        public void Pause()
        {
            CatchUp();
            if (m_Playing)
            {
                m_Playing = false;
                m_Paused = true;
            }
        }

        public void UnPause()
        {
            if (!m_Paused || !CanPlay())
                return;
            CatchUp();
            m_Paused = false;
            m_Playing = true;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (!CanPlay() || clip == null || m_Pitch == 0f)
                return;
            m_OneShotsEnd = Mathf.Max(m_OneShotsEnd, Time.realtimeSinceStartup + clip.length / Mathf.Abs(m_Pitch));
        }

        public void Stop()
        {
            m_Playing = m_Paused = false;
            m_Position = 0f;
            m_OneShotsEnd = 0f;
        }

        // A temporary object plays the clip there and goes when it is over.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.Play();
            Object.Destroy(go, clip.length * Mathf.Max(Time.timeScale, 0.01f));
        }
    }
}
