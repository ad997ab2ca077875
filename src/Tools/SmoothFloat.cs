using System;
using UnityEngine;
using UnityEngine.Assertions.Comparers;

namespace Tools
{
    /// <summary>
    /// Плавающее float значение.
    /// </summary>
    [Serializable]
    public class SmoothFloat
    {
        public delegate void ValueChanged(float current);

        private float necessary;

        public SmoothFloat(float initValue, float changingSpeed)
        {
            Current = initValue;
            necessary = initValue;
            NowRight = true;
            ChangingSpeed = changingSpeed;
        }

        /// <summary>
        /// Текущее значение.
        /// </summary>
        public float Current { get; private set; }

        /// <summary>
        /// Необходимое значение.
        /// </summary>
        public float Necessary
        {
            get
            {
                return necessary;
            }
            set {
                // The new value is compared with the old target, so with Current at 5 moving
                // toward 10, setting 5 turns it back to 5.
                if (!FloatComparer.s_ComparerWithDefaultTolerance.Equals(necessary, value))
                {
                    necessary = value;
                    NowRight = false;
                }
            }
        }

        /// <summary>
        /// Что значение установлено правильно.
        /// </summary>
        public bool NowRight { get; private set; }

        /// <summary>
        /// Ивент при изменении значения.
        /// </summary>
        public event ValueChanged OnValueChanged;

        /// <summary>
        /// Скорость приближения к необходимому значению.
        /// </summary>
        public float ChangingSpeed { get; set; }

        /// <summary>
        /// Обновление значения.
        /// </summary>
        /// <param name="delta">Время с последнего обновления.</param>
        public void UpdateValue(float delta)
        {
            // The owner must call this every frame; nothing moves Current otherwise.
            if (NowRight)
            {
                return;
            }

            // MoveTowards steps at most ChangingSpeed*delta and never overshoots. With speed 2 and
            // delta 0.5, Current moves 1 unit per call.
            Current = Mathf.MoveTowards(Current, Necessary, ChangingSpeed*delta);
            if (OnValueChanged != null)
                OnValueChanged(Current);

            // Finishes within the default float tolerance, so Current can differ slightly from
            // Necessary.
            if (FloatComparer.s_ComparerWithDefaultTolerance.Equals(Current, Necessary))
            {
                NowRight = true;
            }
        }

    }
}
