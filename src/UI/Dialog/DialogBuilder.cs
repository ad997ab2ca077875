using Tools;
using UnityEngine;
using UnityEngine.Events;

namespace UI.Dialog
{
    /// <summary>
    /// Singleton factory that instantiates DialogWindow prefabs under its own transform, sets the
    /// message and adds localized buttons. Continue buttons use the blue custom color, and other
    /// buttons fall back to the window's grey default.
    /// </summary>
    public class DialogBuilder : Singleton<DialogBuilder>
    {
        public DialogWindow DialogWindowPrefab;

        private readonly Color customColor = new Color32(0, 164, 255, 255);

        public DialogWindow InstantiateDialog(string message)
        {
            var newDialogWindow = Instantiate(DialogWindowPrefab, transform);
            newDialogWindow.Message.text = message;

            return newDialogWindow;
        }

        public DialogWindow OkDialog(string message)
        {
            // A null action still gives a Continue button, which then only closes the dialog.
            return OkDialog(message, null);
        }

        public DialogWindow OkDialog(string message, UnityAction okAction)
        {
            var newDialogWindow = InstantiateDialog(message);
            // The lambda calls Close and AddButton also wires Close; DialogWindow.Close ignores
            // repeat calls, so the window is destroyed only once.
            newDialogWindow.AddButton(LanguagesManager.GetString(StringKeys.Continue), () =>
            {
                if (okAction != null) okAction();
                newDialogWindow.Close();
            }, customColor);

            return newDialogWindow;
        }

        public DialogWindow ContinueCancelDialog(string message, UnityAction continueAction)
        {
            var newDialogWindow = InstantiateDialog(message);
            newDialogWindow.AddButton(LanguagesManager.GetString(StringKeys.Continue), continueAction, customColor);
            newDialogWindow.AddCloseButton(LanguagesManager.GetString(StringKeys.Cancel));

            return newDialogWindow;
        }
    }
}
