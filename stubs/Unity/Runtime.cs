// Stand-in for the Unity engine's runtime services: Debug, Application, PlayerPrefs (kept for the
// run), Random, QualitySettings and Screen.
using System;
using System.Collections.Generic;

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

        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = 30;
        public static bool runInBackground { get; set; }
        public static string persistentDataPath { get; set; } = System.IO.Path.GetTempPath();
        public static string dataPath { get; set; } = System.IO.Path.GetTempPath();
        public static string streamingAssetsPath { get; set; } = System.IO.Path.GetTempPath();
        public static string version => "1.0";

        public static void OpenURL(string url) => OpenedUrls.Add(url);

        public static void Quit()
        {
        }
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        public static void SetString(string key, string value) => s_Values[key] = value;
        public static void SetInt(string key, int value) => s_Values[key] = value;
        public static void SetFloat(string key, float value) => s_Values[key] = value;
        public static string GetString(string key, string defaultValue = "") => s_Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => s_Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => s_Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static bool HasKey(string key) => s_Values.ContainsKey(key);
        public static void DeleteKey(string key) => s_Values.Remove(key);
        public static void DeleteAll() => s_Values.Clear();
        public static void Save()
        {
        }
    }

    public static class Random
    {
        private static System.Random s_Random = new System.Random();

        public static void InitState(int seed) => s_Random = new System.Random(seed);
        public static int Range(int min, int max) => max <= min ? min : s_Random.Next(min, max);
        public static float Range(float min, float max) => min + (float)s_Random.NextDouble() * (max - min);
        public static float value => (float)s_Random.NextDouble();
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class Screen
    {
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
