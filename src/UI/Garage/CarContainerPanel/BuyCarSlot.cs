using UnityEngine;

namespace UI.Garage.CarContainerPanel
{
    /// <summary>
    /// Plus slot for adding a car; the stored action is never called on click.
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
        }

        public delegate void PlusCarSelected();

    }
}
