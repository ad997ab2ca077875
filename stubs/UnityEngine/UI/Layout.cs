// Stand-in for the engine: layout groups and ContentSizeFitter, laying out active children each LateUpdate and on ForceRebuildLayoutImmediate.
using System;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Places the active children from the top-left corner inside the padding (anchored there); a ContentSizeFitter on
    /// the same object first sizes the group to what they need.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
        protected RectTransform[] Children => transform.Cast<Transform>().OfType<RectTransform>().Where(c => c.gameObject.activeSelf).ToArray();
        protected abstract Vector2 Needed { get; }
        protected abstract void Arrange(Rect r);
        protected static void Place(RectTransform c, Rect r, float x, float y)
        {
            c.anchorMin = c.anchorMax = new Vector2(0, 1);
            var z = c.rect.size;
            c.anchoredPosition = new Vector2(r.xMin + x + z.x * c.pivot.x, r.yMax - y - z.y * (1 - c.pivot.y));
        }
        internal void Rebuild()
        {
            var f = GetComponent<ContentSizeFitter>();
            if (f != null && f.enabled) f.Fit(Needed + new Vector2(padding.horizontal, padding.vertical));
            Arrange(((RectTransform)transform).rect);
        }
        void LateUpdate() => Rebuild();
    }

    /// <summary>A row of the children at their own sizes, spacing apart.</summary>
    public class HorizontalLayoutGroup : LayoutGroup
    {
        public float spacing;
        protected override Vector2 Needed
        {
            get { var cs = Children; return new Vector2(cs.Sum(c => c.rect.width) + spacing * Math.Max(0, cs.Length - 1), cs.Length == 0 ? 0 : cs.Max(c => c.rect.height)); }
        }
        protected override void Arrange(Rect r)
        {
            float x = padding.left;
            foreach (var c in Children) { Place(c, r, x, padding.top); x += c.rect.width + spacing; }
        }
    }

    /// <summary>Cells of cellSize, row by row, as many to a row as fit the width.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100), spacing;
        int Columns => Math.Max(1, (int)((((RectTransform)transform).rect.width - padding.horizontal + spacing.x) / (cellSize.x + spacing.x)));
        protected override Vector2 Needed
        {
            get { int n = Children.Length, c = Math.Max(1, Math.Min(Columns, n)), rows = (n + c - 1) / c; return new Vector2(c * (cellSize.x + spacing.x) - spacing.x, Math.Max(0, rows * (cellSize.y + spacing.y) - spacing.y)); }
        }
        protected override void Arrange(Rect r)
        {
            var cs = Children; var n = Columns;
            for (var i = 0; i < cs.Length; i++)
            {
                cs[i].anchorMin = cs[i].anchorMax = new Vector2(0, 1); cs[i].sizeDelta = cellSize;
                Place(cs[i], r, padding.left + i % n * (cellSize.x + spacing.x), padding.top + i / n * (cellSize.y + spacing.y));
            }
        }
    }

    /// <summary>Sizes its RectTransform, on the axes set to fit, to what the layout group on the same object needs.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit, verticalFit;
        internal void Fit(Vector2 size)
        {
            var r = (RectTransform)transform;
            if (horizontalFit != FitMode.Unconstrained) r.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
            if (verticalFit != FitMode.Unconstrained) r.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Lays out the active groups under the transform now, innermost first.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { foreach (var g in layoutRoot.GetComponentsInChildren<LayoutGroup>().Reverse()) g.Rebuild(); }
    }
}
