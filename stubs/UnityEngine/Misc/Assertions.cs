// Stand-in for the engine: UnityEngine.Assertions.Comparers, the float comparer the game's scripts use.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions.Comparers
{
    public class FloatComparer : IEqualityComparer<float>
    {
        public static readonly FloatComparer s_ComparerWithDefaultTolerance = new FloatComparer(1e-5f);
        readonly float error;
        public FloatComparer(float error) { this.error = error; }
        public bool Equals(float a, float b) => Math.Abs(a - b) <= error;
        public int GetHashCode(float f) => 0;
    }
}
