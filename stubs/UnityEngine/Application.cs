// Stand-in for the engine's Application: the data folder, level loads over the scenes that the
// start supplies (the build settings), the device's language, opening links, going to the
// background, and quitting.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private class Load
        {
            public int level;
            public bool additive;
            public AsyncOperation operation;
        }

        private static readonly List<KeyValuePair<string, Action>> s_Levels = new List<KeyValuePair<string, Action>>();
        private static readonly List<Load> s_Loads = new List<Load>();
        internal static bool m_Quit;

        public static string persistentDataPath { get; internal set; }
        public static int loadedLevel { get; private set; }
        public static string loadedLevelName { get; private set; }

        static Application()
        {
            persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "run");
            systemLanguage = Language(CultureInfo.CurrentUICulture);
        }

        // -1 is the platform's own rate.
        public static int targetFrameRate = -1;

        // The language of this machine's user interface (English when none is set); the start
        // and the tests may set another.
        public static SystemLanguage systemLanguage { get; internal set; }

        private static SystemLanguage Language(CultureInfo culture)
        {
            switch (culture.TwoLetterISOLanguageName)
            {
                case "en":
                case "iv": return SystemLanguage.English;
                case "fr": return SystemLanguage.French;
                case "de": return SystemLanguage.German;
                case "pl": return SystemLanguage.Polish;
                case "ru": return SystemLanguage.Russian;
                case "es": return SystemLanguage.Spanish;
                default: return SystemLanguage.Unknown;
            }
        }

        // No browser or store here: the link is logged.
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static bool isLoadingLevel
        {
            get { return s_Loads.Count > 0; }
        }

        // The build settings: the start supplies each scene by name, with what builds its objects.
        internal static void AddLevel(string name, Action build)
        {
            s_Levels.Add(new KeyValuePair<string, Action>(name, build));
        }

        internal static void Reset()
        {
            s_Levels.Clear();
            s_Loads.Clear();
            m_Quit = false;
            loadedLevel = 0;
            loadedLevelName = null;
            targetFrameRate = -1;
        }

        public static void LoadLevel(int index)
        {
            Queue(index, false);
        }

        public static void LoadLevel(string name)
        {
            Queue(Find(name), false);
        }

        public static void LoadLevelAdditive(string name)
        {
            Queue(Find(name), true);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return Queue(Find(name), false);
        }

        private static int Find(string name)
        {
            int index = s_Levels.FindIndex(l => l.Key == name);
            if (index < 0)
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
            return index;
        }

        private static AsyncOperation Queue(int level, bool additive)
        {
            AsyncOperation operation = new AsyncOperation();
            if (level < 0 || level >= s_Levels.Count)
                return operation;
            s_Loads.Add(new Load { level = level, additive = additive, operation = operation });
            return operation;
        }

        // Loads happen at the end of the frame, in order; a load whose activation is held back
        // holds back those after it.
        internal static void EndFrame()
        {
            while (s_Loads.Count > 0)
            {
                Load load = s_Loads[0];
                if (!load.operation.allowSceneActivation)
                    return;
                s_Loads.RemoveAt(0);
                if (!load.additive)
                {
                    foreach (GameObject go in PlayerLoop.SceneObjects())
                        if (go.transform.m_Parent == null && !go.m_KeepOnLoad)
                            PlayerLoop.DestroyNow(go);
                    loadedLevel = load.level;
                    loadedLevelName = s_Levels[load.level].Key;
                    Time.LevelLoaded();
                }
                PlayerLoop.Build(s_Levels[load.level].Value);
                load.operation.m_Done = true;
            }
        }

        // The app goes to the background for the given seconds of real time, in which no frames
        // run, and comes back: the active objects' scripts hear OnApplicationPause(true), then
        // OnApplicationPause(false).
        internal static void Pause(float seconds)
        {
            Notify(true);
            Time.PassRealTime(seconds);
            Notify(false);
        }

        private static void Notify(bool paused)
        {
            foreach (GameObject go in PlayerLoop.SceneObjects())
                if (go.transform.m_Parent == null && go.activeInHierarchy)
                    go.BroadcastMessage("OnApplicationPause", paused, SendMessageOptions.DontRequireReceiver);
        }

        // The active objects' scripts hear OnApplicationQuit before the app goes.
        public static void Quit()
        {
            foreach (GameObject go in PlayerLoop.SceneObjects())
                if (go.transform.m_Parent == null && go.activeInHierarchy)
                    go.BroadcastMessage("OnApplicationQuit", null, SendMessageOptions.DontRequireReceiver);
            m_Quit = true;
        }
    }
}
