// Stand-in for the Unity engine's static services (Debug, Time, Screen, PlayerPrefs, Application,
// Input, Resources, RectTransformUtility) and attributes, written from the callers, not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Debug
    {
        // Console.Out is synchronised, so any thread may log.
        public static void Log(object message) { Console.Out.WriteLine(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Log("Error: " + (message == null ? "Null" : message.ToString())); }
        public static void LogWarning(object message) { Log("Warning: " + (message == null ? "Null" : message.ToString())); }
        public static void LogException(Exception exception) { LogError(exception); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
    }

    public static class Time
    {
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        public static float time { get { return (float)EngineHost.time; } }
        public static float deltaTime { get { return EngineHost.deltaTime; } }
        public static float unscaledDeltaTime { get { return EngineHost.frameDelta; } }
        public static float fixedDeltaTime { get { return EngineHost.fixedDeltaTime; } set { EngineHost.fixedDeltaTime = value; } }
        public static float timeSinceLevelLoad { get { return (float)EngineHost.sinceLoad; } }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
        public static int frameCount { get { return EngineHost.frameCount; } }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// Fixed at 1280 by 720 in this stub, unlike Unity, which reports the current screen size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    // Kept in PlayerPrefs.txt under persistentDataPath: one "type<TAB>key<TAB>value" line a key.
    public static class PlayerPrefs
    {
        static readonly object sync = new object();
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(EngineHost.PersistentDataPath, "PlayerPrefs.txt"); } }
        internal static void Reload() { lock (sync) values = null; }

        static Dictionary<string, object> Data()
        {
            string file = FilePath;
            if (values != null && loadedFrom == file) return values;
            values = new Dictionary<string, object>();
            loadedFrom = file;
            if (!File.Exists(file)) return values;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] p = line.Split('\t');
                if (p.Length != 3) continue;
                string key = Unescape(p[1]), v = Unescape(p[2]);
                if (p[0] == "i") values[key] = int.Parse(v, CultureInfo.InvariantCulture);
                else if (p[0] == "f") values[key] = float.Parse(v, CultureInfo.InvariantCulture);
                else values[key] = v;
            }
            return values;
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (sync) { object v; return Data().TryGetValue(key, out v) && v is T ? (T)v : defaultValue; }
        }
        static void Set(string key, object value)
        {
            // Every set rewrites the file at once, so Save only writes it again, unlike Unity,
            // which keeps changes in memory until Save or quit.
            lock (sync) { Data()[key] = value; Write(); }
        }
        static void Write()
        {
            var sb = new StringBuilder();
            foreach (var kv in Data())
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string text = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture)
                    : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(text)).Append('\n');
            }
            Directory.CreateDirectory(EngineHost.PersistentDataPath);
            File.WriteAllText(FilePath, sb.ToString());
        }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s) { return System.Text.RegularExpressions.Regex.Unescape(s); }

        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static bool HasKey(string key) { lock (sync) return Data().ContainsKey(key); }
        public static void DeleteKey(string key) { lock (sync) { if (Data().Remove(key)) Write(); } }
        public static void DeleteAll() { lock (sync) { Data().Clear(); Write(); } }
        public static void Save() { lock (sync) Write(); }
    }

    public enum RuntimePlatform { Android, IPhonePlayer, WindowsEditor, OSXEditor, LinuxPlayer }

    public static class Application
    {
        public static event Action quitting;
        /// <summary>
        /// Always Android in this stub, unlike Unity, which reports the platform it runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }
        public static string productName { get { return EngineHost.ProductName; } }
        public static string version { get { return EngineHost.Version; } }
        public static string persistentDataPath { get { return Folder(EngineHost.PersistentDataPath); } }
        public static string temporaryCachePath { get { return Folder(Path.Combine(EngineHost.PersistentDataPath, "cache")); } }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        static string Folder(string path) { Directory.CreateDirectory(path); return path; }

        public static void LoadLevel(string name) { EngineHost.LoadScene(name); }
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            if (EngineHost.QuitRequested) return;
            EngineHost.QuitRequested = true;
            EngineHost.SendAll("OnApplicationQuit", null);
            try { if (quitting != null) quitting(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public enum KeyCode { None, Escape, Space, Return, Backspace, Menu }

    public static class Input
    {
        public static Vector3 acceleration { get { return EngineHost.Acceleration; } }
        public static bool GetKeyDown(KeyCode key) { return EngineHost.keysDown.Contains(key); }
        /// <summary>
        /// Reads the same set as GetKeyDown, unlike Unity, where GetKey stays true while the key is
        /// held and GetKeyDown only on the frame it goes down.
        /// </summary>
        public static bool GetKey(KeyCode key) { return EngineHost.keysDown.Contains(key); }
        /// <summary>
        /// Always 0 in this stub, unlike Unity, which counts the current touches.
        /// </summary>
        public static int touchCount { get { return 0; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        // Files under <app folder>/Resources, found by their path without extension.
        public static T Load<T>(string path) where T : Object
        {
            string file = FindFile(path);
            if (typeof(T) == typeof(TextAsset))
                return file == null ? null : (T)(Object)new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            // Only these four types load and any other gives null; a Sprite or AudioClip is an
            // empty object made even when no file exists, unlike Unity, which returns null for a
            // missing asset.
            if (typeof(T) != typeof(Sprite) && typeof(T) != typeof(AudioClip) && typeof(T) != typeof(Texture2D)) return null;
            string key = typeof(T).Name + ":" + path;
            lock (placeholders)
            {
                Object asset;
                if (!placeholders.TryGetValue(key, out asset) || asset == null)
                {
                    if (typeof(T) == typeof(Sprite)) asset = new Sprite();
                    else if (typeof(T) == typeof(AudioClip)) asset = new AudioClip();
                    else { var tex = new Texture2D(1, 1); if (file != null) tex.LoadImage(File.ReadAllBytes(file)); asset = tex; }
                    asset.name = path;
                    placeholders[key] = asset;
                }
                return (T)asset;
            }
        }

        static string FindFile(string path)
        {
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (!Directory.Exists(root)) return null;
            foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
            {
                string rel = Path.GetRelativePath(root, file).Replace('\\', '/');
                int dot = rel.LastIndexOf('.');
                if ((dot > rel.LastIndexOf('/') ? rel.Substring(0, dot) : rel) == path) return file;
            }
            return null;
        }
    }

    public static class RectTransformUtility
    {
        // Screen space is world space in this stand-in.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Always returns true and ignores cam and the rect's rotation and scale, unlike Unity,
            // which can return false.
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }

    public class Camera : Behaviour { }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
}
