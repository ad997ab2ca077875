/*
 * A dialog window that fades in through its required CanvasFader on Start and destroys itself
 * after fading out. Buttons are built from a prefab under ButtonsPanel, with text and background
 * tinted alike, and every button closes the window after running its own action. Close starts one
 * closing coroutine and ignores later calls, so several close paths do no harm.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI.Dialog
{
    [RequireComponent(typeof(CanvasFader))]
    public class DialogWindow : MonoBehaviour
    {
        public Text Message;
        public RectTransform ButtonsPanel;
        public Button ButtonPrefab;

        private readonly Color DefaultColor = new Color32(164, 164, 164, 255);

        private CanvasFader canvasFader;
        private Coroutine ClosingInProcess;

        private void Start()
        {
            Show();
        }

        public Button AddButton(string label, UnityAction action, Color? color = null)
        {
            var colorValue = color.HasValue ? color.Value : DefaultColor;

            var newButton = Instantiate(ButtonPrefab, ButtonsPanel);
            newButton.onClick.AddListener(action);
            // Close is added after the action, so the action runs before the fade-out begins.
            newButton.onClick.AddListener(Close);

            // Relies on the label Text being the first child of the button prefab.
            var newButtonText = newButton.transform.GetChild(0).GetComponent<Text>();
            newButtonText.text = label;
            newButtonText.color = colorValue;

            var newButtonImage = newButton.GetComponent<Image>();
            newButtonImage.color = colorValue;

            return newButton;
        }

        public Button AddCloseButton(string label, UnityAction action, Color? color = null)
        {
            return AddButton(label, () =>
            {
                if (action != null) action();
                Close();
            }, color ?? DefaultColor);
        }

        public Button AddCloseButton(string label, Color? color = null)
        {
            return AddCloseButton(label, null, color);
        }

        public Button AddCloseButton(UnityAction action, Color? color = null)
        {
            return AddCloseButton("Close", action, color);
        }

        public void Show()
        {
            if (canvasFader == null) canvasFader = GetComponent<CanvasFader>();
            canvasFader.Show();
        }

        public void Close()
        {
            // ClosingInProcess is never cleared, because the object is destroyed when the
            // coroutine ends.
            if (ClosingInProcess == null) ClosingInProcess = StartCoroutine(CloseProcess());
        }

        private IEnumerator CloseProcess()
        {
            // Uses the fader cached by Show, which Start calls, and waits HideTime so the fade
            // finishes before destruction.
            canvasFader.Hide();
            yield return new WaitForSeconds(canvasFader.HideTime);
            Destroy(gameObject);
        }
    }
}
