// Stand-in for the engine: Debug, Application, PlayerPrefs (a file), Input (set by the host), Screen, SystemInfo and the script attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public static class Debug
    {
        internal static event Application.LogCallback Logged;
        static void Write(LogType t, object m, string trace = "")
        {
            var s = m?.ToString() ?? "Null";
            Console.WriteLine(t == LogType.Log ? s : $"[{t}] {s}");
            Logged?.Invoke(s, trace, t);
        }
        public static void Log(object m) => Write(LogType.Log, m);
        /// <summary>
        /// The context object is dropped in every overload that takes one, while Unity uses it to
        /// link the console entry to that object in the editor.
        /// </summary>
        public static void Log(object m, Object ctx) => Write(LogType.Log, m);
        public static void LogFormat(string f, params object[] a) => Write(LogType.Log, string.Format(f, a));
        public static void LogWarning(object m) => Write(LogType.Warning, m);
        public static void LogWarning(object m, Object ctx) => Write(LogType.Warning, m);
        public static void LogWarningFormat(string f, params object[] a) => Write(LogType.Warning, string.Format(f, a));
        public static void LogError(object m) => Write(LogType.Error, m);
        public static void LogError(object m, Object ctx) => Write(LogType.Error, m);
        public static void LogErrorFormat(string f, params object[] a) => Write(LogType.Error, string.Format(f, a));
        public static void LogException(Exception e) => Write(LogType.Exception, e, e?.StackTrace);
        public static void LogException(Exception e, Object ctx) => LogException(e);
        public static void Assert(bool c, object m = null) { if (!c) Write(LogType.Assert, m ?? "Assertion failed"); }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        /// <summary>Setting GAME_PLATFORM (a RuntimePlatform name) chooses the platform the game sees; the phone by default.</summary>
        public static RuntimePlatform platform = Enum.TryParse<RuntimePlatform>(Environment.GetEnvironmentVariable("GAME_PLATFORM"), out var p) ? p : RuntimePlatform.IPhonePlayer;
        public static bool isEditor => platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor;
        /// <summary>
        /// Always true here, even when the platform is set to an editor one, unlike Unity, which is
        /// false in edit mode.
        /// </summary>
        public static bool isPlaying => true;
        /// <summary>Setting GAME_LANGUAGE (a SystemLanguage name) chooses the device language; English by default.</summary>
        public static SystemLanguage systemLanguage = Enum.TryParse<SystemLanguage>(Environment.GetEnvironmentVariable("GAME_LANGUAGE"), out var l) ? l : SystemLanguage.English;
        /// <summary>Setting GAME_DATA_DIR names the folder; by default one under the system temp folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                var d = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(d)) d = Path.Combine(Path.GetTempPath(), "carconfigurator-data");
                Directory.CreateDirectory(d);
                return d;
            }
        }
        /// <summary>The one legacy handler: registering replaces it, null removes it.</summary>
        public static void RegisterLogCallback(LogCallback cb) { Debug.Logged -= legacy; legacy = cb; Debug.Logged += cb; }
        static LogCallback legacy;
        public static void OpenURL(string url) => Console.WriteLine($"[native] openURL(\"{url}\")");
        public static void ExternalEval(string script) => Console.WriteLine($"[native] externalEval(\"{script}\")");
        /// <summary>
        /// OpenURL, ExternalEval and Quit only print here; Quit does not end the process, unlike
        /// Unity, which exits the player.
        /// </summary>
        public static void Quit() => Console.WriteLine("[native] quit()");
    }

    /// <summary>Preferences kept in a file under persistentDataPath, written on Save and at every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Dictionary<string, object> V
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var kv in System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, System.Text.Json.JsonElement>>(File.ReadAllText(FilePath)))
                        values[kv.Key] = kv.Value.ValueKind == System.Text.Json.JsonValueKind.String ? kv.Value.GetString()
                            : kv.Value.TryGetInt32(out var i) && !kv.Value.GetRawText().Contains('.') && !kv.Value.GetRawText().Contains('E') ? i : (object)kv.Value.GetSingle();
                return values;
            }
        }
        /// <summary>Drops what is held in memory, so the next read loads the file (a restart).</summary>
        public static void Reload() => values = null;
        static void Set(string k, object v) { V[k] = v; Save(); }
        public static void SetInt(string k, int v) => Set(k, v);
        public static void SetFloat(string k, float v) => Set(k, v);
        public static void SetString(string k, string v) => Set(k, v ?? "");
        public static int GetInt(string k, int d = 0) => V.TryGetValue(k, out var v) && v is int i ? i : d;
        /// <summary>A float with a whole value comes back from the file as a number without a point, read as an int.</summary>
        public static float GetFloat(string k, float d = 0) => V.TryGetValue(k, out var v) ? v is float f ? f : v is int n ? n : d : d;
        public static string GetString(string k, string d = "") => V.TryGetValue(k, out var v) && v is string s ? s : d;
        public static bool HasKey(string k) => V.ContainsKey(k);
        public static void DeleteKey(string k) { if (V.Remove(k)) Save(); }
        public static void DeleteAll() { V.Clear(); Save(); }
        public static void Save() => File.WriteAllText(FilePath, System.Text.Json.JsonSerializer.Serialize(V));
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Mouse0 = 323, Mouse1, Mouse2
    }
    public struct Touch
    {
        public int fingerId, tapCount; public Vector2 position, deltaPosition; public float deltaTime; public TouchPhase phase;
    }

    /// <summary>Input as the host sets it: keys, mouse and touches for the coming frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static Touch[] touchList = new Touch[0];
        public static Vector3 mousePosition;
        public static DeviceOrientation deviceOrientation = DeviceOrientation.Portrait;
        public static bool touchPressureSupported; // the device's; a test may set it
        public static int touchCount => touchList.Length;
        public static Touch[] touches => touchList.ToArray();
        public static Touch GetTouch(int i) => touchList[i];
        public static bool GetKey(KeyCode k) => held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => up.Contains(k);
        /// <summary>
        /// An unknown key name gives false here, unlike Unity, which throws; names are also matched
        /// against KeyCode members, not Unity's key names such as "left shift".
        /// </summary>
        public static bool GetKey(string k) => Enum.TryParse<KeyCode>(k, true, out var c) && GetKey(c);
        public static bool GetKeyDown(string k) => Enum.TryParse<KeyCode>(k, true, out var c) && GetKeyDown(c);
        public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonUp(int b) => GetKeyUp(KeyCode.Mouse0 + b);
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        /// <summary>
        /// An axis that was never set gives 0 here, unlike Unity, which throws for an axis not set
        /// up in the input settings.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0;

        /// <summary>Host: a key goes down (held until Release).</summary>
        public static void Press(KeyCode k) { if (held.Add(k)) down.Add(k); }
        /// <summary>Host: a key goes up.</summary>
        public static void Release(KeyCode k) { if (held.Remove(k)) up.Add(k); }
        /// <summary>Host: the touches of the coming frame.</summary>
        public static void SetTouches(params Touch[] t) => touchList = t ?? new Touch[0];
        internal static void EndFrame() { down.Clear(); up.Clear(); }
        internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); touchList = new Touch[0]; axes.Clear(); touchPressureSupported = false; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed writable fields here that a test can change, unlike Unity, which reports the real
        /// screen size through read-only properties.
        /// </summary>
        public static int width = 1080, height = 1920;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed values apart from the operating system, unlike Unity, which reports the device's
        /// own model and memory sizes.
        /// </summary>
        public static string deviceModel => "stand-in device";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int systemMemorySize => 4096;
        public static int graphicsMemorySize => 1024;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : PropertyAttribute { public float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public string header; public HeaderAttribute(string h) { header = h; } }
    /// <summary>
    /// Tooltip, Space, TextArea, ContextMenu and AddComponentMenu drop their arguments here, while
    /// Unity keeps them for the editor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float h = 8) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute(int a = 3, int b = 3) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string item) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string m) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponentAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}
namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
