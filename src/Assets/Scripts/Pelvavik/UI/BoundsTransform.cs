/*
 * Each frame, converts the left and right edges of this object's RectTransform into world-space x
 * values and publishes them in xMin and xMax.
 */
using UnityEngine;

namespace Assets.Scripts.Pelvavik.UI
{
    public class BoundsTransform : MonoBehaviour
    {

        public float xMin;
        public float xMax;

        RectTransform MyTransform;
        /// <summary>
        /// The RectTransform is fetched once here, so Update depends on Start having run and on the
        /// component being present.
        /// </summary>
        protected virtual void Start()
        {
            MyTransform = GetComponent<RectTransform>();
        }

        protected virtual void Update()
        {
            Rect rect = MyTransform.rect;

            xMin = MyTransform.TransformPoint(rect.xMin, 0, 0).x;
            xMax = MyTransform.TransformPoint(rect.xMax, 0, 0).x;
        }
    }
}
