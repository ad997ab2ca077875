/*
 * MenuButton subclass that only adds a public Text field, MyText.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Garage
{
    public class GarageCarButton : MenuButton {

        public Text MyText;

    }
}
