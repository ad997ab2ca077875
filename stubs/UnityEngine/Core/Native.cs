// Stand-in for the engine's bridge to the native app around the game (AndroidJavaClass/Object) and for ColorUtility.
// The native app is a plain stand-in: each call prints what it was asked, e.g. `[native] openMap(0, 42)`.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        /// <summary>
        /// Unlike Unity, where a typed call returns what the Java side answers, this stub returns a
        /// new object named after the method or field, that name as a string, or the type's default
        /// value.
        /// </summary>
        static T Answer<T>(string name) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name) : typeof(T) == typeof(string) ? (T)(object)name : default;
        static void Print(string method, object[] args) =>
            Console.WriteLine($"[native] {method}({string.Join(", ", args.Where(a => !(a is AndroidJavaObject)).Select(a => a is string s ? "\"" + s + "\"" : Convert.ToString(a, CultureInfo.InvariantCulture)))})");
        public void Call(string method, params object[] args) => Print(method, args);
        public T Call<T>(string method, params object[] args) { Print(method, args); return Answer<T>(method); }
        public void CallStatic(string method, params object[] args) => Print(method, args);
        public T CallStatic<T>(string method, params object[] args) { Print(method, args); return Answer<T>(method); }
        public T GetStatic<T>(string field) => Answer<T>(field);
        public T Get<T>(string field) => Answer<T>(field);
        public void Dispose() { }
        public override string ToString() => className;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color c) { Color32 k = c; return $"{k.r:X2}{k.g:X2}{k.b:X2}"; }
        public static string ToHtmlStringRGBA(Color c) { Color32 k = c; return $"{k.r:X2}{k.g:X2}{k.b:X2}{k.a:X2}"; }
        public static bool TryParseHtmlString(string s, out Color color)
        {
            color = Color.white;
            var h = s?.TrimStart('#') ?? "";
            if (h.Length != 6 && h.Length != 8 || !uint.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v)) return false;
            if (h.Length == 6) v = v << 8 | 0xFF;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }
}
