// Stand-in for the engine: the UI graphics (Image, RawImage, Text), state holders with nothing drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
        public virtual void SetAllDirty() { }
        public virtual void SetLayoutDirty() { }
        protected virtual void UpdateGeometry() { }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        Sprite over;
        /// <summary>Shown instead of sprite while set; reads back sprite when not.</summary>
        public Sprite overrideSprite { get => over != null ? over : sprite; set => over = value; }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }
}
