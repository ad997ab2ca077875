using UnityEngine;

namespace Tools
{
    /// <summary>
    /// Статический класс с утилитами для работы с математикой.
    /// </summary>
    public static class MathTools
    {
        public static float InchToMeter(float inch)
        {
            // 2.54 cm per inch, then divided by 100 for metres; e.g. 10 in gives 0.254 m.
            return (((inch * 2.54f) / 100)); //дюймы//
        }
    }
}
