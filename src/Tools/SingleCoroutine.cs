using System.Collections;
using System.Timers;
using UnityEngine;

namespace Tools
{
    /// <summary>
    /// Для гарантии, что корутина стартует 1 раз.
    /// </summary>
    public class SingleCoroutine
    {
        private Timer timer;

        private readonly string name;

        public SingleCoroutine(string name)
        {
            this.name = name;
            this.InProcess = false;
        }

        /// <summary>
        /// Находиться ли в процессе выполнения.
        /// </summary>
        public bool InProcess { get; private set; }

        /// <summary>
        /// Выполнение процесса-корутины.
        /// </summary>
        /// <param name="process">Процесс для выполнения.</param>
        /// <returns></returns>
        public IEnumerator Execute(IEnumerator process)
        {
            // A second call while the process is running only logs and ends; it is not queued.
            if (InProcess)
            {
                Debug.LogWarning("Process " + name + " is running!");
                yield break;
            }

            InProcess = true;
            // Unity runs the nested IEnumerator to completion before continuing. If the coroutine
            // is stopped or throws, InProcess stays true and every later call is skipped.
            yield return process;
            InProcess = false;
        }
    }
}
