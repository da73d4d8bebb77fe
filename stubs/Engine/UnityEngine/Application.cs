// Stand-in for the Unity engine's Application, Time and Debug: the host plays the editor's play mode
// on Linux; the clock moves only by the frames the host runs; the log goes to standard error.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxEditor; } }

        public static bool isEditor { get { return true; } }

        public static string persistentDataPath {
            get { return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game"); }
        }

        public static void LoadLevel(string name) { Engine.RequestScene(name); }

        /// <summary>Nothing is opened: the URL is written to the log.</summary>
        public static void OpenURL(string url) {
            Debug.Log("OpenURL " + url);
        }
    }

    public static class Time
    {
        private static float scale = 1f;

        public static float deltaTime { get; private set; }

        public static float time { get; private set; }

        public static float timeScale { get { return scale; } set { scale = value; } }

        internal static void Advance(float dt) {
            deltaTime = dt * scale;
            time += deltaTime;
        }

        internal static void Reset() {
            deltaTime = 0f;
            time = 0f;
            scale = 1f;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }

        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }

        public static void LogError(object message) {
            string text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine("Error: " + text);
        }
    }
}
