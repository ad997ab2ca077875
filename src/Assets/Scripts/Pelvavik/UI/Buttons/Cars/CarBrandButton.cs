/*
 * A MenuButton for a car brand that adds a Text label field.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pelvavik.UI.Buttons.Cars
{
    public class CarBrandButton : MenuButton
    {
        public Text MyText;
    }
}
