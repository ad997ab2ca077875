/*
 * Component that gives a part a name and a list of material names allowed for it.
 */
using System.Collections.Generic;
using UnityEngine;

public class InteriorPart : MonoBehaviour
{
    public string partName;
    public List<string> allowedMaterials;

    private Dictionary<string, InteriorMaterial> materials;

    private void Awake() {
    }   
}
