using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Tools
{
    /// <summary>
    /// Для помощи обработки Toggle-объектов.
    /// </summary>
    [RequireComponent(typeof(Toggle))]
    public class ToggleHelper : MonoBehaviour
    {
        private Toggle thisToggle;

        /// <summary>
        /// Ивент, если переключатель активен.
        /// </summary>
        public UnityEvent OnToggleEnabled;

        /// <summary>
        /// Ивент, если переключатель не активен.
        /// </summary>
        public UnityEvent OnToggleDisabled;

        private void Start()
        {
            // RequireComponent ensures the Toggle exists on this object.
            thisToggle = GetComponent<Toggle>();

            // Subscribed in Start, so changes made before Start fire nothing, and the initial isOn
            // state triggers neither event.
            thisToggle.onValueChanged.AddListener
                (delegate (bool isChecked)
            {
                if (isChecked)
                {
                    OnToggleEnabled.Invoke();
                }
                else
                {
                    OnToggleDisabled.Invoke();
                }
            });
        }
    }
}
