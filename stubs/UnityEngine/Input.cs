// Stand-in for the engine's Input: keys and the mouse, as the start feeds them frame by frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        private static float s_Scroll;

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

        public static float GetAxis(string axisName)
        {
            return axisName == "Mouse ScrollWheel" ? s_Scroll : 0f;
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

        internal static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            s_Scroll = 0f;
        }

        internal static void Reset()
        {
            s_Held.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
        }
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
