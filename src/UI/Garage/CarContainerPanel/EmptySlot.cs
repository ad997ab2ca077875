/*
 * Garage slot for an empty place: a click highlights Name in SelectedColor, then passes
 * EmptySlotId to the listener set through SetListenerAction, if any. ResetSelection returns Name
 * to NormalColor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Garage.CarContainerPanel
{
    public class EmptySlot : GarageLayoutSlot, SelectableSlot
    {
        public int EmptySlotId;

        public Text Name;

        private EmptySlotSelected OnItemSelected;

        public void SetListenerAction(EmptySlotSelected action)
        {
            OnItemSelected = action;
        }

        protected override void OnClicked()
        {
            Debug.Log("EmptySlot");
            Select();
            // Select runs first, so the highlight is already shown when the listener fires.
            if (OnItemSelected != null) OnItemSelected(EmptySlotId);
        }

        public void Select()
        {
            Name.color = SelectedColor;
        }

        public void ResetSelection()
        {
            Name.color = NormalColor;
        }

        public delegate void EmptySlotSelected(int emptySlotId);
    }
}
