/*
 * Only holds the ToneGlassSlider reference; OnEnable has no body.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PanelToneGlass : MonoBehaviour
    {
        public Slider ToneGlassSlider;

        void OnEnable()
        {
        }
    }
}
