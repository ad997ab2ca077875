// Stand-in for the engine: the event system (pointer raycasts over the UI, handler interfaces, the host's taps and drags).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }
    public struct RaycastResult { public GameObject gameObject; }

    /// <summary>Raycasts hit Graphics that are raycast targets, active and enabled, under an enabled root Canvas (which fills the
    /// screen: world units are pixels) and under no CanvasGroup that blocks raycasts.</summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        protected override void OnEnable() { if (current == null) current = this; }
        protected override void OnDisable() { if (current == this) current = null; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        /// <summary>The mouse (-1) at Input.mousePosition, or the touch with that finger id while it is down.</summary>
        public bool IsPointerOverGameObject(int pointerId = -1)
        {
            var p = (Vector2)Input.mousePosition;
            if (pointerId >= 0)
            {
                var t = Input.touches.Where(x => x.fingerId == pointerId && x.phase != TouchPhase.Ended && x.phase != TouchPhase.Canceled).ToArray();
                if (t.Length == 0) return false;
                p = t[0].position;
            }
            return Hits(p).Any();
        }
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            raycastResults.AddRange(Hits(eventData.position).Select(g => new RaycastResult { gameObject = g.gameObject }));
        }
        static IEnumerable<UI.Graphic> Hits(Vector2 p)
        {
            var k = new Vector3[4];
            foreach (var g in Object.FindObjectsOfType<UI.Graphic>())
            {
                var cs = g.GetComponentsInParent<Canvas>();
                if (!g.raycastTarget || cs.Length == 0 || !cs[cs.Length - 1].enabled || !Reachable(g.gameObject)) continue;
                cs[cs.Length - 1].Fit();
                g.rectTransform.GetWorldCorners(k);
                if (p.x >= k[0].x && p.x <= k[2].x && p.y >= k[0].y && p.y <= k[2].y) yield return g;
            }
        }
        static bool Reachable(GameObject go) => go != null && go.activeInHierarchy && CanvasGroup.Allow(go, g => g.blocksRaycasts);

        /// <summary>The nearest object up from go with an enabled handler of type T, as the engine picks the receiver.</summary>
        static GameObject Handler<T>(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                if (t.GetComponents<T>().Any(h => !(h is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
            return null;
        }
        static GameObject Send<T>(GameObject target, Action<T> call)
        {
            if (target == null) return null;
            foreach (var h in target.GetComponents<T>())
                if (!(h is Behaviour b) || b.isActiveAndEnabled)
                    try { call(h); } catch (Exception e) { Debug.LogException(e); }
            return target;
        }

        /// <summary>Host: a finger taps the object: pointer down, then click on the object that took the press if it also takes
        /// the click, as the engine sends them (handler exceptions are logged). False when the tap cannot reach the object
        /// (inactive, or under a CanvasGroup that blocks raycasts).</summary>
        public static bool Tap(GameObject go)
        {
            if (!Reachable(go)) return false;
            var e = new PointerEventData(current);
            if (go.transform is RectTransform r) { var k = new Vector3[4]; r.GetWorldCorners(k); e.position = (k[0] + k[2]) / 2; }
            var press = Send<IPointerDownHandler>(Handler<IPointerDownHandler>(go), h => h.OnPointerDown(e)) ?? Handler<IPointerClickHandler>(go);
            if (press != null && press == Handler<IPointerClickHandler>(go)) Send<IPointerClickHandler>(press, h => h.OnPointerClick(e));
            return true;
        }

        static GameObject dragged;
        static bool dragging;
        /// <summary>Host: the finger's phase at a screen point each frame, as the engine's input module reads it: the press picks the
        /// nearest drag handler up from the topmost object under the finger (the last drawn, in hierarchy order); that one gets
        /// begin-drag at the first move, drag at each move and end-drag when the finger lifts.</summary>
        public static void Finger(TouchPhase phase, Vector2 p)
        {
            var e = new PointerEventData(current) { position = p };
            if (phase == TouchPhase.Began)
            {
                var top = Hits(p).OrderBy(g => Depth(g.transform)).LastOrDefault();
                dragged = top == null ? null : Handler<IDragHandler>(top.gameObject);
                dragging = false;
            }
            else if (phase == TouchPhase.Moved)
            {
                if (!dragging) Send<IBeginDragHandler>(dragged, h => h.OnBeginDrag(e));
                dragging = true;
                Send<IDragHandler>(dragged, h => h.OnDrag(e));
            }
            else if (dragging) { dragging = false; Send<IEndDragHandler>(dragged, h => h.OnEndDrag(e)); }
        }
        static string Depth(Transform t) => (t.parent == null ? "" : Depth(t.parent)) + t.GetSiblingIndex().ToString("D5") + "/";
    }
}
