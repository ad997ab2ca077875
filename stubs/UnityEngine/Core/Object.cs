// Stand-in for the engine: Object, GameObject, Component, Behaviour and MonoBehaviour, with the object model the scripts see.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int nextId = 1;
        readonly int id = nextId++;
        string objName;
        internal bool destroyed;
        public virtual string name { get => objName; set => objName = value; }
        public int GetInstanceID() => id;
        public override int GetHashCode() => id;
        public override bool Equals(object o) => o is Object other ? other.id == id : o == null && !Alive(this);
        public override string ToString() => $"{name} ({GetType().Name})";

        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => Alive(a) ? Alive(b) && a.id == b.id : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);

        public static void Destroy(Object o, float t = 0)
        {
            if (!Alive(o)) return;
            Engine.Later(t, () => DestroyImmediate(o), thisFrame: true);
        }
        public static void DestroyImmediate(Object o, bool allowAssets = false)
        {
            if (!Alive(o)) return;
            // Destroying a Transform here destroys its whole game object, unlike Unity, which
            // refuses to destroy a Transform component and logs an error instead.
            if (o is GameObject go) go.DestroyTree();
            else if (o is Transform tr) tr.gameObject.DestroyTree();
            else if (o is Component c) c.DestroyComponent();
            else o.destroyed = true;
        }
        public static void DontDestroyOnLoad(Object o)
        {
            // This stub moves the root of any given object into the kept scene, unlike Unity,
            // which only accepts root objects or components on them and warns otherwise.
            var go = o as GameObject ?? (o as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.scene = Engine.DontDestroyScene;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);
        public static Object Instantiate(Object original) => Instantiate(original, null, false);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Instantiate(original, position, rotation, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var copy = Instantiate(original, parent, false);
            var t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays = false)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return go.CloneTree(parent, worldPositionStays);
            if (original is Component c)
            {
                var copy = c.gameObject.CloneTree(parent, worldPositionStays);
                var idx = c.gameObject.components.IndexOf(c);
                return copy.components[idx];
            }
            var clone = original.CloneAsset();
            clone.name = original.name + "(Clone)";
            return clone;
        }
        /// <summary>Copy of an asset object (material, texture, scriptable object): fields copied one level deep.</summary>
        internal virtual Object CloneAsset()
        {
            var c = (Object)MemberwiseClone();
            typeof(Object).GetField("id", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, nextId++);
            return c;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object FindObjectOfType(Type t) => FindObjectsOfType(t).FirstOrDefault();
        public static Object[] FindObjectsOfType(Type t)
        {
            var all = new List<Object>();
            foreach (var go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (t.IsInstanceOfType(go)) all.Add(go);
                foreach (var c in go.components) if (t.IsInstanceOfType(c)) all.Add(c);
            }
            return all.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type t) { var o = (ScriptableObject)Activator.CreateInstance(t, true); o.name = ""; Engine.Send(o, "Awake"); Engine.Send(o, "OnEnable"); return o; }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, live;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go?.name; set { if (go != null) go.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.CompareTag(t);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type t) => go.GetComponent(t);
        public Component GetComponent(string t) => go.GetComponent(t);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public void GetComponents<T>(List<T> list) => go.GetComponents(list);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type t) => go.GetComponentInChildren(t);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => go.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string m, object v = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => go.SendMessage(m, v, o);
        public void SendMessage(string m, SendMessageOptions o) => go.SendMessage(m, null, o);
        public void SendMessageUpwards(string m, object v = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => go.SendMessageUpwards(m, v, o);
        public void BroadcastMessage(string m, object v = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => go.BroadcastMessage(m, v, o);

        internal void DestroyComponent()
        {
            if (this is Transform) { go.DestroyTree(); return; }
            Engine.SetLive(this, false);
            if (awoken) Engine.Send(this, "OnDestroy");
            Engine.StopCoroutines(this);
            go.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (go == null || !go.activeInHierarchy || go.IsAsset) return;
                Engine.SetLive(this, value);
            }
        }
        public bool isActiveAndEnabled => isEnabled && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!go.activeInHierarchy) { Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!"); return null; }
            return Engine.StartCoroutine(this, routine);
        }
        public Coroutine StartCoroutine(string method) => StartCoroutine((IEnumerator)Engine.FindMethod(GetType(), method, 0).Invoke(this, null));
        public Coroutine StartCoroutine(string method, object arg) => StartCoroutine((IEnumerator)Engine.FindMethod(GetType(), method, 1).Invoke(this, new[] { arg }));
        public void StopCoroutine(Coroutine c) => Engine.StopCoroutine(c);
        public void StopCoroutine(IEnumerator e) => Engine.StopCoroutine(this, e);
        public void StopCoroutine(string method) => Engine.StopCoroutines(this, method);
        public void StopAllCoroutines() => Engine.StopCoroutines(this);
        public void Invoke(string method, float time) => Engine.Later(time, () => { if (Alive(this)) Engine.Send(this, method); });
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool activeSelfFlag = true;
        internal bool asset;
        internal Scene ownScene;
        public string tag = "Untagged";
        public int layer;
        public bool isStatic;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            var t = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            t.go = this; components.Add(t); t.awoken = true;
            ownScene = Engine.BuildScene;
            Engine.Register(this);
            foreach (var ty in types) if (ty != typeof(RectTransform) && ty != typeof(Transform)) AddComponent(ty);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public Scene scene { get => transform.parent != null ? transform.root.gameObject.scene : ownScene; internal set => ownScene = value; }
        internal bool IsAsset => transform.root.gameObject.asset;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            var was = activeInHierarchy;
            activeSelfFlag = value;
            if (was != activeInHierarchy) Engine.ActivationChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            // DisallowMultipleComponent is not checked here, so a second such component is added,
            // unlike Unity, which refuses it and logs an error.
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var need in new[] { rc.m_Type0, rc.m_Type1 })
                    if (need != null && GetComponent(need) == null && !need.IsAbstract) AddComponent(need);
            if (t == typeof(RectTransform) && !(transform is RectTransform)) { var rt = new RectTransform(); transform.MoveTo(rt); return rt; }
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
        public Component GetComponent(Type t) => components.FirstOrDefault(t.IsInstanceOfType);
        public Component GetComponent(string t) => components.FirstOrDefault(c => c.GetType().Name == t);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public void GetComponents<T>(List<T> list) { list.Clear(); list.AddRange(components.OfType<T>()); }
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type t) => Walk(false).SelectMany(g => g.components).FirstOrDefault(t.IsInstanceOfType);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Walk(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> list) { list.Clear(); list.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public T GetComponentInParent<T>() { for (var t = transform; t != null; t = t.parent) if (t.gameObject.activeInHierarchy || t == transform) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; } return default; }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { var l = new List<T>(); for (var t = transform; t != null; t = t.parent) if (includeInactive || t.gameObject.activeInHierarchy) l.AddRange(t.gameObject.GetComponents<T>()); return l.ToArray(); }

        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !IsAsset) yield break;
            yield return this;
            foreach (var ch in transform.children.ToArray())
                if (includeInactive || ch.gameObject.activeSelf)
                    foreach (var g in ch.gameObject.Walk(includeInactive)) yield return g;
        }

        public void SendMessage(string m, object v = null, SendMessageOptions o = SendMessageOptions.RequireReceiver)
        {
            var any = false;
            foreach (var c in components.ToArray()) any |= Engine.Send(c, m, v, v != null);
            if (!any && o == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessage {m} has no receiver!");
        }
        public void SendMessage(string m, SendMessageOptions o) => SendMessage(m, null, o);
        /// <summary>
        /// The options argument is ignored here and in BroadcastMessage, so no error is logged when
        /// nothing receives the message, unlike Unity, which logs one under RequireReceiver.
        /// </summary>
        public void SendMessageUpwards(string m, object v = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) { for (var t = transform; t != null; t = t.parent) t.gameObject.SendMessage(m, v, SendMessageOptions.DontRequireReceiver); }
        public void BroadcastMessage(string m, object v = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) { foreach (var g in Walk(false).ToArray()) g.SendMessage(m, v, SendMessageOptions.DontRequireReceiver); }

        public static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var rooted = path.StartsWith("/"); var parts = path.Trim('/').Split('/');
            foreach (var go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                var t = go.transform; var ok = true;
                for (var i = parts.Length - 2; i >= 0 && ok; i--) { t = t.parent; ok = t != null && t.name == parts[i]; }
                if (ok && (!rooted || t.parent == null)) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        /// <summary>
        /// Any string is accepted as a tag here and simply matches nothing, unlike Unity, which
        /// throws when the tag is not defined in the project.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.SceneObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

        internal void DestroyTree()
        {
            if (destroyed) return;
            if (activeInHierarchy && !IsAsset) Engine.ActivationChanged(this, false);
            foreach (var ch in transform.children.ToArray()) ch.gameObject.DestroyTree();
            foreach (var c in components.ToArray())
            {
                if (c.awoken && !(c is Transform) && !IsAsset) Engine.Send(c, "OnDestroy");
                Engine.StopCoroutines(c);
                c.destroyed = true;
            }
            transform.SetParentRaw(null);
            destroyed = true;
            Engine.Unregister(this);
        }

        /// <summary>Deep copy of this tree: objects, components and their fields; references into the tree point to the copies.</summary>
        internal GameObject CloneTree(Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = Engine.WithoutActivation(() =>
            {
                var c = CopyObjects(map);
                foreach (var kv in map.ToArray())
                    if (kv.Key is Component src && !(src is Transform)) Cloner.CopyFields(src, (Component)kv.Value, map);
                return c;
            });
            copy.name = name + "(Clone)";
            copy.asset = false;
            copy.ownScene = SceneManager.GetActiveScene();
            if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
            if (copy.activeInHierarchy) Engine.ActivationChanged(copy, true);
            return copy;
        }
        GameObject CopyObjects(Dictionary<object, object> map)
        {
            var copy = new GameObject(name) { tag = tag, layer = layer, activeSelfFlag = activeSelfFlag, isStatic = isStatic };
            map[this] = copy;
            if (transform is RectTransform) copy.AddComponent<RectTransform>();
            transform.CopyTo(copy.transform);
            map[transform] = copy.transform;
            foreach (var c in components.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = copy; copy.components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in transform.children)
                ch.gameObject.CopyObjects(map).transform.SetParentRaw(copy.transform);
            return copy;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type t) { m_Type0 = t; }
        /// <summary>
        /// Unity also has a third required type and a three-type constructor; this stub stops at
        /// two.
        /// </summary>
        public RequireComponent(Type t, Type t2) { m_Type0 = t; m_Type1 = t2; }
    }
}
