// Stand-in for the engine's Input: keys, the mouse and touches, as the start feeds them frame by
// frame. As on a phone, the first touch also works the mouse (button 0 and its position).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        private static float s_Scroll;
        private static readonly List<Touch> s_Touches = new List<Touch>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key)
        {
            return s_Held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_Up.Contains(key);
        }

        // The mouse buttons are the keys Mouse0, Mouse1 and Mouse2.
        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }

        /// <summary>
        /// Every axis except the scroll wheel reads 0 here. Unity returns the values of its
        /// configured axes and throws an ArgumentException for an axis name that is not set up.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            return axisName == "Mouse ScrollWheel" ? s_Scroll : 0f;
        }

        public static int touchCount
        {
            get { return s_Touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return s_Touches[index];
        }

        // Fed by the start before a frame runs.
        internal static void Press(KeyCode key)
        {
            if (s_Held.Add(key))
                s_Down.Add(key);
        }

        internal static void Release(KeyCode key)
        {
            if (s_Held.Remove(key))
                s_Up.Add(key);
        }

        internal static void MoveMouse(Vector3 position)
        {
            mousePosition = position;
        }

        internal static void Scroll(float amount)
        {
            s_Scroll = amount;
        }

        internal static void BeginTouch(int fingerId, Vector2 position, int tapCount = 1)
        {
            if (s_Touches.Count == 0)
            {
                MoveMouse(position);
                Press(KeyCode.Mouse0);
            }
            s_Touches.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began, tapCount = tapCount });
        }

        internal static void MoveTouch(int fingerId, Vector2 position)
        {
            int i = s_Touches.FindIndex(t => t.fingerId == fingerId);
            if (i < 0)
                return;
            Touch touch = s_Touches[i];
            touch.deltaPosition += position - touch.position;
            touch.position = position;
            if (touch.phase == TouchPhase.Stationary)
                touch.phase = TouchPhase.Moved;
            s_Touches[i] = touch;
            if (i == 0)
                MoveMouse(position);
        }

        internal static void EndTouch(int fingerId, bool canceled = false)
        {
            int i = s_Touches.FindIndex(t => t.fingerId == fingerId);
            if (i < 0)
                return;
            Touch touch = s_Touches[i];
            touch.phase = canceled ? TouchPhase.Canceled : TouchPhase.Ended;
            s_Touches[i] = touch;
            if (i == 0)
                Release(KeyCode.Mouse0);
        }

        // Ended touches go; the others stand still until moved again.
        internal static void EndFrame()
        {
            s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < s_Touches.Count; i++)
            {
                Touch touch = s_Touches[i];
                touch.phase = TouchPhase.Stationary;
                touch.deltaPosition = Vector2.zero;
                s_Touches[i] = touch;
            }
            s_Down.Clear();
            s_Up.Clear();
            s_Scroll = 0f;
        }

        internal static void Reset()
        {
            s_Held.Clear();
            s_Touches.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }

    public struct Touch
    {
        /// <summary>
        /// This field is internal, so scripts cannot read a finger's id here. Unity's Touch exposes
        /// fingerId publicly.
        /// </summary>
        internal int fingerId;
        public Vector2 position;
        // The move since the last frame.
        public Vector2 deltaPosition;
        public TouchPhase phase;
        public int tapCount;
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        S = 115,
        R = 114,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }
}
