// Stand-in for the engine's ParticleSystem: counts its particles without drawing them. Playing,
// it emits at its rate while emission is on, for its duration or on if it loops; each particle
// lives its lifetime. It runs on with scaled time in the player loop, and stops playing once it
// has done emitting and its last particle has died. It does not start by itself.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // Seconds, particles a second, and a cap; a view sets them.
        [SerializeField] internal float m_Duration = 5f;
        [SerializeField] internal bool m_Loop = true;
        [SerializeField] internal float m_StartLifetime = 5f;
        [SerializeField] internal float m_EmissionRate = 10f;
        [SerializeField] internal int m_MaxParticles = 1000;

        public bool enableEmission = true;
        public Color startColor = Color.white;

        private bool m_Playing;
        private float m_Time;
        private float m_ToEmit;
        private readonly List<float> m_Ages = new List<float>();

        public bool isPlaying
        {
            get { return m_Playing; }
        }

        public int particleCount
        {
            get { return m_Ages.Count; }
        }

        // A system that had finished starts its duration again; a paused one goes on.
        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (!system.m_Playing && (system.m_Time >= system.m_Duration && !system.m_Loop))
                    system.m_Time = 0f;
                system.m_Playing = true;
            }
        }

        // Runs the system on by t seconds at once and leaves it paused.
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (restart)
                {
                    system.m_Ages.Clear();
                    system.m_Time = system.m_ToEmit = 0f;
                }
                system.Step(t);
                system.m_Playing = false;
            }
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        internal void Advance(float dt)
        {
            if (!m_Playing)
                return;
            Step(dt);
            if (!m_Loop && m_Time >= m_Duration && m_Ages.Count == 0)
                m_Playing = false;
        }

        private void Step(float dt)
        {
            for (int i = m_Ages.Count - 1; i >= 0; i--)
            {
                m_Ages[i] += dt;
                if (m_Ages[i] >= m_StartLifetime)
                    m_Ages.RemoveAt(i);
            }
            float emitting = m_Loop ? dt : Mathf.Min(dt, Mathf.Max(0f, m_Duration - m_Time));
            m_Time += dt;
            if (!enableEmission)
                return;
            m_ToEmit += emitting * m_EmissionRate;
            for (; m_ToEmit >= 1f; m_ToEmit -= 1f)
                if (m_Ages.Count < m_MaxParticles)
                    m_Ages.Add(0f);
        }
    }
}
