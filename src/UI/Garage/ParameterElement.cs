/*
 * One row in the garage parameter list. Initialize stores the part type, sets the localized label
 * from PartNames, and copies the resulting text into the GameObject's name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Garage
{
    public class ParameterElement : MonoBehaviour
    {
        /// <summary>
        /// Localization keys passed to LangString.SetText; every ParameterType needs an entry, or
        /// Initialize throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<ParameterType, string> PartNames = new Dictionary<ParameterType, string>()
        {
            {ParameterType.Body, "#_CarBody" },
            {ParameterType.Aerodynamics, "#_Tuning" },
            {ParameterType.Disks, "#_Disks" },
            {ParameterType.Brakes, "#_Brakes" }
        };
        public ParameterType Type;

        public LangString ParameterName;
        public Text Name;
        public Image Image;
        public Button WtbButton;

        public void Initialize(ParameterType type)
        {
            Type = type;

            ParameterName.SetText(PartNames[type]);
            // Renames the GameObject after the localized label.
            name = ParameterName.text;
        }

        public enum ParameterType { Body, Aerodynamics, Disks, Brakes }
    }
}
