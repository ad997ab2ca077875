// Stand-in for the engine: the player loop (Awake, OnEnable, Start, Update, LateUpdate, coroutines, delayed calls, end-of-frame destroys).
// Engine is the stand-in's own surface for the host: it steps frames and holds the live objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> behaviours = new List<Component>();
        static readonly HashSet<Component> started = new HashSet<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(float at, int frame, Action act)> later = new List<(float, int, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int deferDepth;
        static readonly List<GameObject> deferred = new List<GameObject>();
        internal static Scene BuildScene;
        internal static readonly Scene DontDestroyScene = new Scene("DontDestroyOnLoad", -1);
        /// <summary>Seconds of game time each frame advances.</summary>
        public static float FrameTime = 1f / 30f;

        internal static void Register(GameObject g) => objects.Add(g);
        internal static void Unregister(GameObject g) => objects.Remove(g);
        internal static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.destroyed && !g.IsAsset).ToArray();
        internal static int RootIndex(GameObject g) => objects.Where(o => o.transform.parent == null).ToList().IndexOf(g);
        /// <summary>Root objects of the loaded scenes, in creation order.</summary>
        public static GameObject[] Roots => SceneObjects().Where(g => g.transform.parent == null).ToArray();

        /// <summary>Marks a tree as an asset (a prefab): it takes no part in the loop and is not found by Find; Instantiate copies it into the scene.</summary>
        public static GameObject AsPrefab(GameObject g) { g.transform.SetParentRaw(null); g.asset = true; return g; }

        /// <summary>Builds objects without waking them, then wakes them all, as a scene load does.</summary>
        public static void Build(Action build)
        {
            WithoutActivation<object>(() => { build(); return null; });
        }
        internal static T WithoutActivation<T>(Func<T> f)
        {
            deferDepth++;
            T r;
            try { r = f(); }
            finally { deferDepth--; }
            if (deferDepth == 0)
            {
                var list = deferred.ToList(); deferred.Clear();
                foreach (var g in list) if (!g.destroyed && !g.IsAsset && g.activeInHierarchy) Activate(g, true, false);
            }
            return r;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.go.IsAsset) return;
            if (deferDepth > 0) { if (!deferred.Contains(c.go)) deferred.Add(c.go); return; }
            if (c.go.activeInHierarchy) Wake(c);
        }
        internal static void ActivationChanged(GameObject g, bool nowActive)
        {
            if (g.IsAsset) return;
            if (deferDepth > 0 && nowActive) { foreach (var d in g.Walk(false)) if (!deferred.Contains(d)) deferred.Add(d); return; }
            Activate(g, nowActive, true);
        }
        static void Activate(GameObject g, bool on, bool recurse)
        {
            foreach (var c in g.components.ToArray())
            {
                if (on) { if (!c.destroyed) Wake(c); }
                else { SetLive(c, false); StopCoroutines(c); }
            }
            if (recurse)
                foreach (var ch in g.transform.children.ToArray())
                    if (ch.gameObject.activeSelf) Activate(ch.gameObject, on, true);
        }
        static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is Behaviour || c.GetType().GetMethod("Update", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null) behaviours.Add(c);
                Send(c, "Awake");
                if (c.destroyed || !c.go.activeInHierarchy) return;
            }
            if (!(c is Behaviour b) || b.enabled) SetLive(c, true);
        }
        /// <summary>Sends OnEnable or OnDisable when a component's enabled-and-active state changes.</summary>
        internal static void SetLive(Component c, bool on)
        {
            if (c.live == on || !c.awoken) return;
            c.live = on;
            Send(c, on ? "OnEnable" : "OnDisable");
        }

        internal static MethodInfo FindMethod(Type t, string name, int args)
        {
            if (methods.TryGetValue((t, name + args), out var m)) return m;
            for (var ty = t; ty != null && m == null; ty = ty.BaseType)
                m = ty.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                      .FirstOrDefault(x => x.Name == name && (x.GetParameters().Length == args || args == 1 && x.GetParameters().Length == 0));
            return methods[(t, name + args)] = m;
        }
        /// <summary>Calls a message method by name, as the engine does; returns whether one was found. Exceptions are logged, as the engine does.</summary>
        internal static bool Send(object target, string name, object arg = null, bool withArg = false)
        {
            var m = FindMethod(target.GetType(), name, withArg ? 1 : 0);
            if (m == null) return false;
            try
            {
                var ps = m.GetParameters();
                var r = m.Invoke(target, ps.Length == 0 ? null : new[] { Convert(arg, ps[0].ParameterType) });
                if (r is IEnumerator e && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }
        static object Convert(object v, Type t)
        {
            if (v == null || t.IsInstanceOfType(v)) return v;
            if (t.IsEnum) return Enum.Parse(t, v.ToString());
            return System.Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }
        internal static void StopCoroutine(Coroutine c) { if (c != null) c.done = true; }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator e) { foreach (var c in coroutines) if (c.owner == (object)owner && c.root == e) c.done = true; }
        internal static void StopCoroutines(Component owner, string method = null)
        {
            foreach (var c in coroutines) if (ReferenceEquals(c.owner, owner) && (method == null || c.root.GetType().Name.Contains("<" + method + ">"))) c.done = true;
        }
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; break; }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; break; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator inner && !(y is CustomYieldInstruction)) { c.stack.Push(inner); continue; }
                c.wait = y; c.waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
                else if (y is WaitForSecondsRealtime wr) c.until = Time.time + wr.waitTime;
                break;
            }
        }
        static bool Ready(Coroutine c, bool endOfFrame)
        {
            switch (c.wait)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case null: return !endOfFrame && c.waitFrame < Time.frameCount;
                case WaitForSeconds _:
                // Both waits count Time.time, which here ignores timeScale: WaitForSeconds does
                // not slow down with timeScale as it does in Unity, and WaitForSecondsRealtime
                // follows game time rather than real time.
                case WaitForSecondsRealtime _: return !endOfFrame && Time.time >= c.until - 1e-5f;
                case Coroutine other: return other.done;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case YieldInstruction yi: return !yi.KeepWaiting;
                default: return !endOfFrame && c.waitFrame < Time.frameCount;
            }
        }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!Object.Alive(c.owner) || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (Ready(c, endOfFrame)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Runs act at the end of the first frame after delay; thisFrame lets a zero delay end with the current frame (Destroy).</summary>
        internal static void Later(float delay, Action act, bool thisFrame = false) => later.Add((Time.time + delay, Time.frameCount - (thisFrame ? 1 : 0), act));

        static bool Live(Component c) => !c.destroyed && c.go != null && c.go.activeInHierarchy && !c.go.IsAsset && (!(c is Behaviour b) || b.enabled);

        /// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, end of frame, destroys; then advances time.</summary>
        public static void RunFrame()
        {
            SceneManager.ProcessLoads();
            var list = behaviours.Where(Live).ToList();
            foreach (var c in list) if (Live(c) && started.Add(c)) Send(c, "Start");
            // FixedUpdate is sent exactly once per frame, after Start and before Update, whatever
            // fixedDeltaTime says; Unity instead calls it zero or more times per frame, in
            // fixedDeltaTime steps.
            foreach (var c in list) if (Live(c)) Send(c, "FixedUpdate");
            foreach (var c in list) if (Live(c)) Send(c, "Update");
            RunCoroutines(false);
            Tweens?.Invoke();
            foreach (var c in list) if (Live(c)) Send(c, "LateUpdate");
            RunCoroutines(true);
            foreach (var l in later.Where(l => l.at <= Time.time + 1e-5f && l.frame < Time.frameCount).ToList()) { later.Remove(l); l.act(); }
            behaviours.RemoveAll(c => c.destroyed);
            started.RemoveWhere(c => c.destroyed);
            Input.EndFrame();
            Time.Advance(FrameTime);
        }
        /// <summary>Runs n frames.</summary>
        public static void Run(int frames) { for (var i = 0; i < frames; i++) RunFrame(); }
        /// <summary>Runs frames until the condition holds or the limit is reached; returns whether it held.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames = 3000)
        {
            for (var i = 0; i < maxFrames; i++) { if (done()) return true; RunFrame(); System.Threading.Thread.Sleep(1); }
            return done();
        }
        /// <summary>Hook for tween libraries advanced by the loop.</summary>
        public static event Action Tweens;

        /// <summary>Destroys every object and clears the loop, for a fresh start in the same process.</summary>
        public static void Reset()
        {
            foreach (var g in objects.ToArray()) if (g.transform.parent == null) g.DestroyTree();
            objects.Clear(); behaviours.Clear(); started.Clear(); coroutines.Clear(); later.Clear(); deferred.Clear();
            Time.Reset(); SceneManager.Reset(); Input.Reset();
        }
    }

    public class YieldInstruction { internal virtual bool KeepWaiting => false; }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner; internal IEnumerator root; internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done; internal object wait; internal int waitFrame; internal float until;
        internal override bool KeepWaiting => !done;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// WaitForFixedUpdate is handled only as a plain YieldInstruction whose wait is already over,
    /// so the coroutine resumes at the next coroutine pass, possibly the end-of-frame pass of the
    /// same frame, rather than after the next FixedUpdate as in Unity.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime; float end = -1;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting { get { if (end < 0) end = Time.time + waitTime; return Time.time < end; } }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> p; public WaitUntil(Func<bool> predicate) { p = predicate; }
        public override bool keepWaiting => !p();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> p; public WaitWhile(Func<bool> predicate) { p = predicate; }
        public override bool keepWaiting => p();
    }

    public static class Time
    {
        public static float time { get; private set; }
        /// <summary>
        /// deltaTime is always FrameTime times timeScale, a fixed value, while Unity measures how
        /// long each frame really took.
        /// </summary>
        public static float deltaTime => Engine.FrameTime * timeScale;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1;
        public static int frameCount { get; private set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;
        internal static float levelLoadTime;
        /// <summary>
        /// Time.time grows by the raw FrameTime each frame and ignores timeScale, unlike Unity,
        /// where Time.time is scaled time that slows or stops with timeScale.
        /// </summary>
        internal static void Advance(float dt) { time += dt; frameCount++; }
        internal static void Reset() { time = 0; frameCount = 0; levelLoadTime = 0; timeScale = 1; }
    }

    /// <summary>Copies component fields for Instantiate: values and assets as they are, lists and serializable classes deeply, references into the copied tree re-pointed.</summary>
    static class Cloner
    {
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            // Every instance field is copied, including private fields without SerializeField and
            // NonSerialized fields, unlike Unity, whose Instantiate carries over only serialized
            // fields and leaves the rest at their constructor values.
            for (var t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly || f.FieldType.IsValueType || f.FieldType == typeof(string)) f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map));
                    else if (f.GetValue(src) is IList l && f.GetValue(dst) is IList d) { d.Clear(); foreach (var x in l) d.Add(Copy(x, typeof(object), map)); }
        }
        static object Copy(object v, Type declared, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Object) return v;
            if (v is Delegate) return v;
            var t = v.GetType();
            if (t.IsValueType) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (var i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), t.GetElementType(), map), i);
                return na;
            }
            // A UnityEvent becomes a fresh empty event, so the copy loses even its persistent
            // listeners, which Unity's Instantiate keeps.
            if (v is Events.UnityEventBase) return Activator.CreateInstance(t);
            if (t.IsGenericType && v is IList list && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in list) nl.Add(Copy(x, typeof(object), map));
                return nl;
            }
            if (t.IsSerializable && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null && t.Namespace?.StartsWith("System") != true)
            {
                var n = Activator.CreateInstance(t, true);
                map[v] = n;
                CopyFields(v, n, map);
                return n;
            }
            return v;
        }
    }
}
