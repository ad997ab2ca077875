/*
 * Shared static highlight colors for garage slots: blue when selected, grey otherwise.
 */
using UnityEngine;

namespace UI.Garage.CarContainerPanel
{
    public abstract class GarageLayoutSlot : ClickableItem
    {
        public static Color SelectedColor = new Color32(0, 164, 255, 255);
        public static Color NormalColor = new Color32(164, 164, 164, 255);
    }
}
