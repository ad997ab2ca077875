/*
 * Pairs a name with a Unity Material, serializable for editing in the inspector.
 */
using UnityEngine;

[System.Serializable] public class InteriorMaterial {
    public string name;
    public Material baseMaterial;
}
