/*
 * Property attribute that carries a float lower bound for a field.
 */
namespace Colorful
{
    using UnityEngine;

    public sealed class MinAttribute : PropertyAttribute
    {
        public readonly float Min;
        public MinAttribute(float min)
        {
            Min = min;
        }
    }
}
