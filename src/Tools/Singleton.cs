using UnityEngine;

namespace Tools
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        // переменная для хранения объекта, который будет иметь доступ из вне
        protected static T instance;

        /// <summary>
        /// Доступ к экземпляру класса.
        /// </summary>
        public static T Instance { get {
                // если объект ещё не определен
                if (instance == null)
                {
                    // The scene is searched only on first access, or after the cached object was
                    // destroyed. Inactive objects are not found. When nothing is found, null is
                    // returned after logging, so callers must handle null.
                    instance = (T)FindObjectOfType(typeof(T));

                    // если объект отсутствует то выдаем ошибку
                    if (instance == null)
                    {
                        Debug.LogError("В сцене нужен экземпляр "+typeof(T)+", но он отсутствует.");
                    }
                }

                return instance;

            }
        }
    }
}
