// Stand-in for the engine: renderers, camera (real projection maths, nothing drawn), animator, audio, colliders and raycasts, layers, curves.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Engine classes here only hold state: cameras compute projections from the screen size,
    /// raycasts test every collider as a box, and the animator and audio source track names and
    /// timings without playing anything.
    /// </summary>
    public class Renderer : Component
    {
        internal Material[] mats = new Material[0];
        public bool enabled = true;
        public Transform probeAnchor;
        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set => SetFirst(value); }
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = (Material[])(value ?? new Material[0]).Clone(); }
        /// <summary>This renderer's own copy of its first material, made on first access ("name (Instance)").</summary>
        public Material material { get => mats.Length > 0 ? Own(0) : null; set => SetFirst(value); }
        public Material[] materials { get { for (var i = 0; i < mats.Length; i++) Own(i); return sharedMaterials; } set => sharedMaterials = value; }
        /// <summary>A unit box at the object's position, scaled by its world scale.</summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
        void SetFirst(Material m) { if (mats.Length == 0) mats = new Material[1]; mats[0] = m; }
        Material Own(int i)
        {
            var m = mats[i];
            if (m != null && !ReferenceEquals(m.owner, this)) mats[i] = m = new Material(m) { name = m.name + " (Instance)", owner = this };
            return m;
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public sealed class Mesh : Object { public Mesh() { name = ""; } }
    public sealed class MeshFilter : Component { public Mesh sharedMesh; }
    public sealed class ReflectionProbe : Behaviour { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, orthographicSize = 5, nearClipPlane = 0.3f, farClipPlane = 1000, depth;
        public bool orthographic;
        public Color backgroundColor = Color.black;
        /// <summary>The first enabled camera tagged "MainCamera" in the loaded scenes.</summary>
        public static Camera main => FindObjectsOfType(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
        /// <summary>
        /// This aspect is read-only and comes from the whole screen, while Unity's aspect can be
        /// set and follows the camera's own viewport rectangle.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;
        // Half-size of the view at distance 1 (perspective) or in world units (orthographic).
        Vector2 Half { get { var h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2); return new Vector2(h * aspect, h); } }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            var d = orthographic ? 1 : l.z;
            return new Vector3((l.x / (Half.x * d) + 1) / 2, (l.y / (Half.y * d) + 1) / 2, l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var d = orthographic ? 1 : v.z;
            return transform.position + transform.rotation * new Vector3((2 * v.x - 1) * Half.x * d, (2 * v.y - 1) * Half.y * d, v.z);
        }
        public Ray ViewportPointToRay(Vector3 v)
        {
            var o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            return new Ray(o, orthographic ? transform.forward : o - transform.position);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
    }

    public class RuntimeAnimatorController : Object { }
    /// <summary>States come from the asset (the first is current); Play switches at once. Parameters keep their values.</summary>
    public class Animator : Behaviour
    {
        internal readonly List<string> states = new List<string>();
        internal string current;
        readonly List<string> names = new List<string>();
        readonly List<object> values = new List<object>();
        public float speed = 1;

        /// <summary>
        /// The layer and normalizedTime arguments are ignored here, while Unity uses them to pick
        /// the layer and the starting point.
        /// </summary>
        public void Play(string state, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (states.Count > 0 && !states.Contains(state)) { Debug.LogWarning($"Animator {name}: no state {state}"); return; }
            current = state;
        }
        /// <summary>Host: the current state's name.</summary>
        public string State => current ?? states.FirstOrDefault();
        /// <summary>
        /// An unknown parameter name is added on its first set here, whereas Unity warns that the
        /// parameter does not exist and changes nothing.
        /// </summary>
        void Set(string n, object v) { var i = names.IndexOf(n); if (i < 0) { names.Add(n); values.Add(v); } else values[i] = v; }
        T Get<T>(string n) { var i = names.IndexOf(n); return i >= 0 && values[i] is T t ? t : default; }
        public void SetBool(string n, bool v) => Set(n, v);
        public void SetFloat(string n, float v) => Set(n, v);
        public float GetFloat(string n) => Get<float>(n);
        public void SetInteger(string n, int v) => Set(n, v);
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value, float inTangent = 0, float outTangent = 0) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys.OrderBy(k => k.time).ToArray(); }
        public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        /// <summary>Hermite interpolation between keys; clamped outside them.</summary>
        public float Evaluate(float t)
        {
            if (keys == null || keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (var i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (t > b.time) continue;
                float d = b.time - a.time, s = (t - a.time) / d, s2 = s * s, s3 = s2 * s;
                return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * d * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * d * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }

    public sealed class AudioClip : Object { public float length; }
    /// <summary>Plays nothing; a clip counts as playing until its length has passed in game time (or forever when looping).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute;
        bool playing; float start, paused;
        public float time { get => playing ? Time.time - start : paused; set { paused = value; start = Time.time - value; } }
        /// <summary>
        /// Elapsed time is measured with Time.time, so Time.timeScale speeds up or stops playback
        /// here, while Unity plays audio on its own clock regardless of timeScale.
        /// </summary>
        public bool isPlaying => playing && clip != null && (loop || Time.time - start < clip.length);
        public void Play() { if (clip == null) return; start = Time.time - paused; paused = 0; playing = true; }
        public void Stop() { playing = false; paused = 0; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        // The box the ray is tested against, in the object's own space.
        internal virtual Vector3 Center => Vector3.zero;
        internal virtual Vector3 Size => Vector3.one;
    }
    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Vector3 Center => center;
        internal override Vector3 Size => size;
    }
    /// <summary>
    /// Raycasts test this collider as the default unit box here, not against a mesh as in Unity.
    /// </summary>
    public class MeshCollider : Collider { }
    public class WheelCollider : Collider { }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        /// <summary>The nearest enabled collider whose box the ray enters, on a layer in the mask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hit = default;
            var found = false;
            foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
            {
                if (!c.enabled || (layerMask & 1 << c.gameObject.layer) == 0) continue;
                var t = c.transform;
                Vector3 o = t.InverseTransformPoint(ray.origin), d = t.InverseTransformPoint(ray.origin + ray.direction) - o, lo = c.Center - c.Size / 2, hi = c.Center + c.Size / 2;
                float near = 0, far = maxDistance; var axis = -1;
                for (var k = 0; k < 3 && near <= far; k++)
                {
                    if (Math.Abs(d[k]) < 1e-9f) { if (o[k] < lo[k] || o[k] > hi[k]) near = far + 1; continue; }
                    float a = (lo[k] - o[k]) / d[k], b = (hi[k] - o[k]) / d[k];
                    if (Math.Min(a, b) > near) { near = Math.Min(a, b); axis = k; }
                    far = Math.Min(far, Math.Max(a, b));
                }
                if (near > far || axis < 0 || found && near >= hit.distance) continue;
                var n = Vector3.zero; n[axis] = -Math.Sign(d[axis]);
                hit = new RaycastHit { point = ray.GetPoint(near), distance = near, normal = t.TransformDirection(n).normalized, collider = c };
                found = true;
            }
            return found;
        }
    }

    public struct LayerMask
    {
        // The layers of the project: the engine's own and the ones the scripts name.
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "ArPlane", "InteriorNodeMark" };
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int NameToLayer(string name) => Array.IndexOf(layers, name);
        public static int GetMask(params string[] names) => names.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (m, i) => m | 1 << i);
    }
}
