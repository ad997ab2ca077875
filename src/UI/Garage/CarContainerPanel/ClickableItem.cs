/*
 * Base for clickable garage items: Awake hooks the required Button's onClick to the virtual
 * OnClicked, which subclasses override to react.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Garage.CarContainerPanel
{
    [RequireComponent(typeof(Button))]
    public class ClickableItem : MonoBehaviour
    {
        private Button Button;

        private void Awake()
        {
            Button = GetComponent<Button>();
            Button.onClick.AddListener(OnClicked);
        }

        protected virtual void OnClicked()
        {
            Debug.Log("CarContainerItem");
        }
    }
}
