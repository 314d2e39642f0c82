// Stand-in for Unity's runtime services: Time (simulated), Debug (the log), Application, Screen, Display,
// QualitySettings, Random (seedable), yield instructions and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

    /// <summary>The Player calls these methods once before it builds the first scene, as Unity does.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType;
        public RuntimeInitializeOnLoadMethodAttribute() { }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType t) { loadType = t; }
    }

    public class YieldInstruction { }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public static class Time
    {
        /// <summary>Fixed simulated frame length.</summary>
        public const float FrameLength = 0.02f;

        public static float time { get; private set; }
        /// <summary>
        /// Each frame is exactly FrameLength long, so deltaTime is always 0.02 and
        /// realtimeSinceStartup equals the simulated time, where Unity measures real time.
        /// </summary>
        public static float deltaTime { get { return FrameLength; } }
        public static float realtimeSinceStartup { get { return time; } }
        public static int frameCount { get; private set; }

        internal static void Advance() { time += FrameLength; frameCount++; }
        internal static void Reset() { time = 0f; frameCount = 0; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Where each message goes as it is logged (the Player prints it).</summary>
        public static Action<string> Echo;

        internal static event Application.LogCallback Callbacks;

        internal static void Reset() { Callbacks = null; }

        static void Write(LogType type, object message, string stack)
        {
            string text = message == null ? "Null" : message.ToString();
            string line = (type == LogType.Log ? "" : "[" + type + "] ") + text;
            if (Echo != null) Echo(line);
            if (Callbacks != null) Callbacks(text, stack ?? string.Empty, type);
        }

        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogException(Exception e) { Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace); }
    }

    public enum RuntimePlatform { WindowsEditor = 7, WindowsPlayer = 2, LinuxPlayer = 13 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string dataPath_;
        static string persistent_;

        /// <summary>The project's Assets folder: src/Assets, found upward from the running program.</summary>
        public static string dataPath
        {
            get
            {
                if (dataPath_ == null)
                {
                    for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "src", "Assets"))) { dataPath_ = Path.Combine(d.FullName, "src", "Assets").Replace('\\', '/'); break; }
                    if (dataPath_ == null) dataPath_ = Path.Combine(Directory.GetCurrentDirectory(), "Assets").Replace('\\', '/');
                }
                return dataPath_;
            }
        }

        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

        /// <summary>A writable folder for this user's data; a test sets its own.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (persistent_ == null)
                    persistent_ = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "VisionTraining").Replace('\\', '/');
                Directory.CreateDirectory(persistent_);
                return persistent_;
            }
            // Unity offers no setter for this path. Here one moves the folder and drops the cached
            // PlayerPrefs, so the next read loads PlayerPrefs.json from the new place.
            set { persistent_ = value; PlayerPrefs.Reload(); }
        }

        /// <summary>
        /// Always LinuxPlayer, whatever system runs the code.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.QuitRequested = true;
        }

        public static void RegisterLogCallback(LogCallback handler) { Debug.Callbacks += handler; }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; }
    }

    public sealed class Display
    {
        public static Display main { get; } = new Display();
        /// <summary>
        /// Fixed at 1920 by 1080 here, whereas Unity reports the monitor's size.
        /// </summary>
        public int systemWidth { get { return 1920; } }
        public int systemHeight { get { return 1080; } }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// Does nothing here; the quality level is not kept.
        /// </summary>
        public static void SetQualityLevel(int index) { }
    }

    /// <summary>Unity's Random: Range(int,int) excludes max, Range(float,float) includes it; InitState seeds it.</summary>
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        /// <summary>
        /// NextDouble stays below 1, so max itself is never returned here, though Unity's float
        /// Range can return it.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
        public static float value { get { return (float)rng.NextDouble(); } }
        public static Vector2 insideUnitCircle
        {
            get
            {
                double a = rng.NextDouble() * Math.PI * 2, r = Math.Sqrt(rng.NextDouble());
                return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r));
            }
        }
    }
}
