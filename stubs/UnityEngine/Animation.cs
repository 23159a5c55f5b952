// Stand-in for the engine's legacy Animation: clips by name, each played through its state, whose
// time runs on with scaled time in the player loop (after Update, before LateUpdate). A state
// that does not loop stops at its end and rewinds. Clips carry no curves, so nothing is posed.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        // A view gives a clip inline: <item name="Run"><m_Length>0.8</m_Length><m_Loop>true</m_Loop></item>.
        [SerializeField] internal float m_Length;
        [SerializeField] internal bool m_Loop;

        internal AnimationClip()
        {
        }

        public float length
        {
            get { return m_Length; }
        }
    }

    public sealed class AnimationState
    {
        internal readonly AnimationClip m_Clip;

        public float time;
        public float speed = 1f;
        public float weight;
        public bool enabled;

        internal AnimationState(AnimationClip clip)
        {
            m_Clip = clip;
        }

        public string name
        {
            get { return m_Clip.name; }
        }

        public float length
        {
            get { return m_Clip.length; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        internal void Advance(float dt)
        {
            if (!enabled)
                return;
            time += dt * speed;
            if (m_Clip.m_Loop || (time < length && time >= 0f))
                return;
            enabled = false;
            time = 0f;
        }
    }

    public class Animation : Behaviour
    {
        // The default clip, and all the clips.
        [SerializeField] internal AnimationClip m_Animation;
        [SerializeField] internal AnimationClip[] m_Animations;
        private List<AnimationState> m_States;

        private List<AnimationState> States
        {
            get
            {
                if (m_States != null)
                    return m_States;
                m_States = new List<AnimationState>();
                List<AnimationClip> clips = new List<AnimationClip>();
                if (m_Animation != null)
                    clips.Add(m_Animation);
                if (m_Animations != null)
                    clips.AddRange(m_Animations);
                foreach (AnimationClip clip in clips)
                    if (clip != null && m_States.Find(s => s.name == clip.name) == null)
                        m_States.Add(new AnimationState(clip));
                return m_States;
            }
        }

        public AnimationState this[string name]
        {
            get { return States.Find(s => s.name == name); }
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = this[name];
            return state != null ? state.m_Clip : null;
        }

        public bool isPlaying
        {
            get { return States.Exists(s => s.enabled); }
        }

        public bool Play()
        {
            if (m_Animation == null)
                return false;
            return Play(m_Animation.name);
        }

        // Stops the other states; a state already playing goes on from where it is.
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState other in States)
                if (other != state)
                    Stop(other);
            state.enabled = true;
            state.weight = 1f;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState state in States)
                Stop(state);
        }

        private static void Stop(AnimationState state)
        {
            state.enabled = false;
            state.weight = 0f;
            state.time = 0f;
        }

        public void Rewind()
        {
            foreach (AnimationState state in States)
                state.time = 0f;
        }

        // Poses the object as its enabled states stand now; the clips have no curves to apply.
        public void Sample()
        {
        }

        internal void Advance(float dt)
        {
            if (m_States != null)
                foreach (AnimationState state in m_States)
                    state.Advance(dt);
        }
    }
}
