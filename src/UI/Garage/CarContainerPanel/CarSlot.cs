/*
 * Garage slot for a saved car: a click highlights the name in SelectedColor and passes SaveSlotId
 * to the listener set through SetListenerAction. ResetSelection restores NormalColor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Garage.CarContainerPanel
{
    public class CarSlot : GarageLayoutSlot, SelectableSlot
    {
        public int SaveSlotId;

        public Image CarImage;
        public Text CarName;

        private SaveCellSelected OnItemSelected;

        public void SetListenerAction(SaveCellSelected action)
        {
            OnItemSelected = action;
        }

        protected override void OnClicked()
        {
            Debug.Log("YourCar");
            Select();
            // With no listener set, a click only highlights the name.
            if (OnItemSelected != null) OnItemSelected(SaveSlotId);
        }

        public void Select()
        {
            CarName.color = SelectedColor;
        }

        public void ResetSelection()
        {
            CarName.color = NormalColor;
        }

        public delegate void SaveCellSelected(int saveSlotId);
    }
}
