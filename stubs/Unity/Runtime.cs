// Stand-in for the Unity engine's runtime services: Debug, Application, PlayerPrefs (kept in a file in
// the data folder), Random, QualitySettings and Screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Every line logged during the run, in order; the example prints them.</summary>
        public static readonly List<string> Lines = new List<string>();

        public static void Log(object message) => Write("log", message);
        public static void LogWarning(object message) => Write("warning", message);
        public static void LogError(object message) => Write("error", message);
        public static void LogFormat(string format, params object[] args) => Write("log", string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write("error", string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write("warning", string.Format(format, args));
        public static void LogException(Exception e) => Write("exception", e);

        private static void Write(string level, object message)
        {
            lock (Lines) Lines.Add(level + ": " + message);
        }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer,
        WindowsEditor,
        Android,
        IPhonePlayer
    }

    public static class Application
    {
        /// <summary>The URLs opened during the run, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>
        /// This always reports a Windows player, outside the editor and not mobile, whatever
        /// machine runs it. Unity reports the real platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isPlaying => true;
        /// <summary>
        /// This starts at 30 here, while Unity's default is -1, the platform's own rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = 30;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// These paths can be set here and default to the system temp folder, while Unity's path
        /// properties are read-only.
        /// </summary>
        public static string persistentDataPath { get; set; } = System.IO.Path.GetTempPath();
        public static string dataPath { get; set; } = System.IO.Path.GetTempPath();
        public static string streamingAssetsPath { get; set; } = System.IO.Path.GetTempPath();
        public static string version => "1.0";

        public static void OpenURL(string url) => OpenedUrls.Add(url);

        /// <summary>
        /// This does nothing here, where Unity would end the player.
        /// </summary>
        public static void Quit()
        {
        }
    }

    /// <summary>Kept in the file PlayerPrefs.txt in persistentDataPath, read again when that folder changes.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
        private static string s_File;

        private static Dictionary<string, object> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (file == s_File) return s_Values;
                s_File = file;
                s_Values.Clear();
                foreach (string line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
                {
                    string[] p = line.Split('\t');
                    string v = Uri.UnescapeDataString(p[2]);
                    s_Values[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                }
                return s_Values;
            }
        }

        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        /// <summary>Written at each change, so a start that ends without quitting keeps them too.</summary>
        public static void Save()
        {
            string[] lines = Values.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(kv.Key)
                + "\t" + Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))).ToArray();
            File.WriteAllLines(s_File, lines);
        }
    }

    public static class Random
    {
        private static System.Random s_Random = new System.Random();

        public static void InitState(int seed) => s_Random = new System.Random(seed);
        public static int Range(int min, int max) => max <= min ? min : s_Random.Next(min, max);
        /// <summary>
        /// This never returns max, unlike Unity, whose float Range and value both include the upper
        /// end.
        /// </summary>
        public static float Range(float min, float max) => min + (float)s_Random.NextDouble() * (max - min);
        public static float value => (float)s_Random.NextDouble();
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height can be set here and change at once. In Unity they are read-only, and
        /// SetResolution takes effect only after the current frame.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static bool fullScreen { get; set; }

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }
}
