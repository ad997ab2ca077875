using UnityEngine;

namespace UI.Garage.CarContainerPanel
{
    /// <summary>
    /// Plus slot for buying a car slot; a click calls the stored action.
    /// </summary>
    public class BuyCarSlot : GarageLayoutSlot
    {
        private PlusCarSelected OnItemSelected;

        public void SetListenerAction(PlusCarSelected action)
        {
            OnItemSelected = action;
        }

        protected override void OnClicked()
        {
            Debug.Log("BuyCarSlot");
            if (OnItemSelected != null) OnItemSelected();
        }

        public delegate void PlusCarSelected();

    }
}
