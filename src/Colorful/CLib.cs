/*
 * Static math and color-space helpers used across the namespace.
 */
namespace Colorful
{
    using UnityEngine;
    
    public static class CLib
    {
        public const float PI_2 = 1.57079637f; // pi / 2
        public const float PI2 = 6.28318548f; // pi * 2

        /// <summary>
        /// Fractional part of a float.
        /// </summary>
        public static float Frac(float f)
        {
            // Uses floor, so negatives wrap upward: Frac(-1.25) is -1.25 - (-2) = 0.75.
            return f - Mathf.Floor(f);
        }
        
        public static bool IsLinearColorSpace()
        {
            return QualitySettings.activeColorSpace == ColorSpace.Linear;
        }
        
        public static bool Approximately(float source, float about, float range = 0.0001f)
        {
            // The comparison is strict, so a difference exactly equal to range is not close.
            return Mathf.Abs(source - about) < range;
        }
    }
}
