// Stands in for the shared namespace of the Prime31 plugins (LoginToSharePopUp.cs and
// LevelInfoPopUp.cs import it). It holds what the billing stand-in shares: the pump that raises
// the plugin's events on a later frame, as a device's answers arrive between frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public class EventPump : MonoBehaviour
    {
        private static EventPump s_Pump;
        private readonly Queue<KeyValuePair<int, Action>> m_Pending = new Queue<KeyValuePair<int, Action>>();

        /// <summary>
        /// Raises the event on the first frame after this one, never inside the caller's call.
        /// </summary>
        public static void Later(Action raise)
        {
            // Made on demand: a new scene run may have destroyed the last one.
            if (s_Pump == null)
            {
                GameObject go = new GameObject("Prime31EventPump");
                DontDestroyOnLoad(go);
                s_Pump = go.AddComponent<EventPump>();
            }
            s_Pump.m_Pending.Enqueue(new KeyValuePair<int, Action>(Time.frameCount, raise));
        }

        private void Update()
        {
            while (m_Pending.Count > 0 && m_Pending.Peek().Key < Time.frameCount)
            {
                m_Pending.Dequeue().Value();
            }
        }
    }
}
