// Stand-in for the engine: Canvas and CanvasGroup, and RectOffset for the layout groups.
using System;

namespace UnityEngine
{
    /// <summary>A root Canvas fills the screen: its RectTransform is placed so world units are screen pixels.</summary>
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        void OnEnable() => Fit();
        internal void Fit()
        {
            if (transform.parent != null || !(transform is RectTransform r)) return;
            r.anchorMin = r.anchorMax = r.pivot = new Vector2(0.5f, 0.5f);
            r.sizeDelta = new Vector2(Screen.width, Screen.height);
            r.localPosition = r.sizeDelta / 2; r.localRotation = Quaternion.identity; r.localScale = Vector3.one;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float a = 1;
        public float alpha { get => a; set => a = Mathf.Clamp01(value); }
        public bool interactable = true, blocksRaycasts = true;
        /// <summary>Whether every enabled group on the object and its parents passes the test.</summary>
        internal static bool Allow(GameObject go, Func<CanvasGroup, bool> test)
        {
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>()) if (g.enabled && !test(g)) return false;
            return true;
        }
    }

    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }
}
