// Stand-in for the engine: scenes, built in code by the host and loaded by name or index.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal float prog; internal bool finished;
        public bool allowSceneActivation = true;
        public int priority;
        public bool isDone => finished;
        public float progress => finished ? 1 : prog;
        public event Action<AsyncOperation> completed;
        internal void Finish() { finished = true; prog = 1; completed?.Invoke(this); }
        internal override bool KeepWaiting => !finished;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; }
        public int buildIndex { get; }
        internal Scene(string name, int index) { this.name = name; buildIndex = index; }
        public bool IsValid() => name != null;
        public static bool operator ==(Scene a, Scene b) => a.name == b.name && a.buildIndex == b.buildIndex;
        public static bool operator !=(Scene a, Scene b) => !(a == b);
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => buildIndex;
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static Scene active;
        static readonly List<(int index, AsyncOperation op, int framesLeft)> pending = new List<(int, AsyncOperation, int)>();
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Host: adds a scene to the build list; its builder creates the scene's objects in code.</summary>
        public static void Register(string name, Action build) => scenes.Add((name, build));
        internal static void Reset() { active = default; pending.Clear(); }

        public static Scene GetActiveScene() => active;
        static int IndexOf(string name) { var i = scenes.FindIndex(s => s.name == name || name.EndsWith("/" + s.name)); if (i < 0) throw new ArgumentException($"Scene '{name}' couldn't be loaded: not in the build"); return i; }
        public static void LoadScene(string name) => LoadScene(IndexOf(name));
        /// <summary>
        /// The mode is ignored in this stub, so Additive replaces every scene as Single does, while
        /// Unity keeps the loaded scenes.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode) => LoadScene(IndexOf(name));
        public static void LoadScene(int index) => pending.Add((index, new AsyncOperation(), 0));
        public static void LoadScene(int index, LoadSceneMode mode) => LoadScene(index);
        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(IndexOf(name));
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) => LoadSceneAsync(IndexOf(name));
        /// <summary>Game time an asynchronous load takes to reach 0.9, as a phone loading a large scene.</summary>
        public static float AsyncLoadSeconds = 6.5f;
        public static AsyncOperation LoadSceneAsync(int index)
        {
            var op = new AsyncOperation();
            pending.Add((index, op, Math.Max(1, (int)(AsyncLoadSeconds / Engine.FrameTime))));
            return op;
        }
        /// <summary>Host: loads a scene now (the first scene at start).</summary>
        public static void LoadNow(int index)
        {
            foreach (var g in Engine.Roots) if (g.scene != Engine.DontDestroyScene) g.DestroyTree();
            active = new Scene(scenes[index].name, index);
            Time.levelLoadTime = Time.time;
            Engine.BuildScene = active;
            Engine.Build(scenes[index].build);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
        internal static void ProcessLoads()
        {
            for (var i = 0; i < pending.Count; i++)
            {
                var (index, op, left) = pending[i];
                if (left > 0) { op.prog = Math.Min(0.9f, op.prog + 0.9f * Engine.FrameTime / AsyncLoadSeconds); pending[i] = (index, op, left - 1); continue; }
                if (!op.allowSceneActivation) { op.prog = 0.9f; continue; }
                pending.RemoveAt(i);
                LoadNow(index);
                op.Finish();
                return;
            }
        }
    }
}
