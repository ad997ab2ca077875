/*
 * A MenuButton with a Text label and two integer index fields set from outside.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pelvavik.UI.Buttons.Cars
{
    public class ClassButton : MenuButton
    {
        public Text MyText;

        public int FirstIndex;

        public int SecondIndex;

       
    }
}
