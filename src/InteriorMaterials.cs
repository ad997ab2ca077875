/*
 * Component that holds an inspector-edited list of named materials, each an InteriorMaterial.
 */
using System.Collections.Generic;
using UnityEngine;

public class InteriorMaterials : MonoBehaviour
{
    public List<InteriorMaterial> Materials;
}
