// Stand-in for the Unity engine: Time, Debug, Application, PlayerPrefs, Resources, WWW and the
// yield instructions of coroutines.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static float timeScaleValue = 1f;
        public static int frameCount { get; private set; }
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedDeltaTime = Engine.FrameSeconds;
        public static float timeScale { get { return timeScaleValue; } set { timeScaleValue = value; } }

        /// <summary>
        /// Every frame lasts exactly Engine.FrameSeconds, scaled by timeScale for deltaTime and
        /// time. realtimeSinceStartup also moves by that fixed step rather than by the wall clock
        /// as in Unity.
        /// </summary>
        internal static void Advance()
        {
            frameCount++;
            deltaTime = Engine.FrameSeconds * timeScaleValue;
            time += deltaTime;
            realtimeSinceStartup += Engine.FrameSeconds;
        }
        internal static void Reset()
        {
            frameCount = 0; time = 0f; deltaTime = 0f; realtimeSinceStartup = 0f;
            timeScaleValue = 1f; fixedDeltaTime = Engine.FrameSeconds;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(string text, string stackTrace, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            if (type == LogType.Exception) Console.WriteLine(stackTrace);
            Application.RaiseLog(text, stackTrace, type);
        }
        public static void Log(object message) { Write(message == null ? "Null" : message.ToString(), "", LogType.Log); }
        public static void LogWarning(object message) { Write(message == null ? "Null" : message.ToString(), "", LogType.Warning); }
        public static void LogError(object message) { Write(message == null ? "Null" : message.ToString(), "", LogType.Error); }
        public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception); }
        // Lines drawn in the editor's scene view: nothing is drawn.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        static LogCallback logCallback;

        /// <summary>
        /// A writable field under the host's current directory, unlike Unity, where this is a
        /// read-only property that points to a per-platform user data folder.
        /// </summary>
        public static string persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
        public static bool isQuitting { get; private set; }
        // The platform of the host; a test may set another.
        public static RuntimePlatform platform =
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        // The project's player settings are not in the repository: the engine's default version.
        public static string version = "1.0";
        // Frames run at the stand-in's fixed rate; the wish is only held.
        public static int targetFrameRate = -1;
        public static string loadedLevelName { get { return SceneManagement.SceneManager.GetActiveScene().name; } }

        // There is no browser to open.
        public static void OpenURL(string url) { }

        public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
        internal static void RaiseLog(string text, string stackTrace, LogType type) { logCallback?.Invoke(text, stackTrace, type); }
        public static void Quit() { isQuitting = true; Engine.Quit(); }
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, tvOS = 31 }

    // Prefs are held in memory and written to a plain file under Application.persistentDataPath
    // on each change, so that they survive a restart of the host.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                    }
                return values;
            }
        }

        internal static void Reload() { values = null; }

        static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in Values) lines.Add(Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value));
            File.WriteAllLines(FilePath, lines);
        }

        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static void SetInt(string key, int value) { Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            // Values are stored untyped as text here, so GetInt parses whatever string the key
            // holds; a number saved with SetString reads back as that int, whereas Unity keeps the
            // stored type and gives the default.
            return Values.TryGetValue(key, out string v) && int.TryParse(v, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // The project's art is not here: a load gives a blank placeholder named after the asset,
        // the same one for the same path: a Material where the path lies in a Materials folder
        // (the only kind the scripts load), else a plain Object.
        public static Object Load(string path)
        {
            if (!loaded.TryGetValue(path, out Object o))
            {
                o = path.StartsWith("Materials/") || path.Contains("/Materials/") ? new Material((Shader)null) : new Object();
                o.name = Path.GetFileName(path);
                loaded[path] = o;
            }
            return o;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in Engine.FindObjects(typeof(T), true)) list.Add((T)o);
            return list.ToArray();
        }
        // Nothing is cached by the stand-in, so there is nothing to unload.
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }

    // There is no network: a request ends at once with an empty body.
    public class WWW : CustomYieldInstruction
    {
        public WWW(string url) { }
        public bool isDone { get { return true; } }
        public byte[] bytes { get { return new byte[0]; } }
        public string text { get { return ""; } }
        public override bool keepWaiting { get { return false; } }
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        /// <summary>
        /// Always false, so the wait ends at once, unlike Unity, where the coroutine waits for
        /// waitTime seconds of unscaled time.
        /// </summary>
        public override bool keepWaiting { get { return false; } }
    }
    public class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
