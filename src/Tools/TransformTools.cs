/*
 * Converts Euler angles in degrees to the unit forward direction they face.
 */
using UnityEngine;

namespace Tools
{
    public class TransformTools
    {
        public static Vector3 Direction(Vector3 angle)
        {
            return (Quaternion.Euler(angle) * Vector3.forward);
        }
    }
}
