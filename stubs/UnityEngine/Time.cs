// Stand-in for the engine's Time: a clock that the player loop advances a frame at a time.
namespace UnityEngine
{
    public static class Time
    {
        private static float s_LevelLoadTime;
        internal static float m_FixedTime;

        public static float time { get; private set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        public static float timeSinceLevelLoad
        {
            get { return time - s_LevelLoadTime; }
        }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            realtimeSinceStartup += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        // Real time that passes with no frames run, as while the app is in the background.
        internal static void PassRealTime(float seconds)
        {
            realtimeSinceStartup += seconds;
        }

        internal static void LevelLoaded()
        {
            s_LevelLoadTime = time;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = s_LevelLoadTime = m_FixedTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
