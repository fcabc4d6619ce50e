// Stand-in for Unity's static services: Time, Input, Screen, Application, PlayerPrefs, Debug, Random,
// and the attributes the project's scripts carry. The host (Engine.cs) drives time, input and loads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
        public static float time { get; internal set; }

        internal static void Reset()
        {
            deltaTime = smoothDeltaTime = time = 0f;
        }
    }

    public struct Touch
    {
        public Vector2 position;
    }

    public static class Input
    {
        internal static bool pressed;
        private static bool wasPressed;
        private static bool down;
        private static bool up;

        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }

        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

        // "Fire1" is the left mouse button, as in Unity's default input settings.
        public static bool GetButton(string buttonName) { return buttonName == "Fire1" && pressed; }

        internal static void BeginFrame()
        {
            down = pressed && !wasPressed;
            up = !pressed && wasPressed;
            wasPressed = pressed;
        }

        internal static void Reset()
        {
            pressed = wasPressed = down = up = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; }
        public static int height { get; internal set; }

        internal static void Reset()
        {
            // Fixed at 1920 by 1080 unless the host changes them; Unity reports the real screen or
            // window size.
            width = 1920;
            height = 1080;
        }

        static Screen() { Reset(); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static string persistentDataPath { get; private set; }

        // This machine has no internet connection.
        public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }

        // As Unity: the level loads at the end of the current frame.
        public static void LoadLevel(string name) { Engine.RequestLoad(name); }
        public static void LoadLevel(int index) { Engine.RequestLoad(index); }

        internal static void Reset(string dataPath)
        {
            targetFrameRate = -1;
            persistentDataPath = dataPath;
        }
    }

    /// <summary>Key/value pairs kept in memory and written by Save to a file under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                if(values == null)
                {
                    values = new Dictionary<string, string>();
                    if(Application.persistentDataPath != null && File.Exists(FilePath))
                        foreach(string line in File.ReadAllLines(FilePath))
                        {
                            int split = line.IndexOf('=');
                            if(split > 0)
                                values[line.Substring(0, split)] = line.Substring(split + 1);
                        }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string value;
            return Values.TryGetValue(key, out value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }

        /// <summary>
        /// Unity also writes preferences to disk when the application quits; this class writes the
        /// file only here.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            List<string> lines = new List<string>();
            foreach(KeyValuePair<string, string> pair in Values)
                lines.Add(pair.Key + "=" + pair.Value);
            File.WriteAllLines(FilePath, lines);
        }

        internal static void Reset() { values = null; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            string line = message == null ? "Null" : message.ToString();
            Engine.Log.Add(line);
            Console.WriteLine(line);
        }

        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 0, so every run draws the same sequence, and InitState gives System.Random's
        /// sequence; Unity seeds from the clock at startup and uses its own generator, so its
        /// numbers differ for the same seed.
        /// </summary>
        private static System.Random random = new System.Random(0);

        public static void InitState(int seed) { random = new System.Random(seed); }

        public static float value { get { return (float)random.NextDouble(); } }

        // Max exclusive for integers, inclusive for floats, as in Unity.
        public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
        public static float Range(float min, float max) { return min + (max - min) * value; }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * 2f * Mathf.PI;
                float radius = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is not kept, so nothing can read it back from the attribute; in Unity,
        /// AddComponent also adds the required component.
        /// </summary>
        public RequireComponent(Type type) { }
    }
}
