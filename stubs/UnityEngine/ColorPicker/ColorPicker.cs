// Stand-in for the uCPf colour picker package: a component holding a colour; setting it raises onValueChanged.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace uCPf
{
    public class ColorPicker : MonoBehaviour
    {
        [Serializable] public class ColorEvent : UnityEvent<Color> { }
        [SerializeField] Color m_Color = Color.white;
        public ColorEvent onValueChanged = new ColorEvent();
        public Color color { get => m_Color; set { m_Color = value; onValueChanged.Invoke(value); } }
    }
}
