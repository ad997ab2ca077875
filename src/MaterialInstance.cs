using UnityEngine;

/// <summary>
/// Auto creates a material instance, eg to make it different from the material of a disk or a pattern.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class MaterialInstance : MonoBehaviour {
    public Material MyMaterial { get; protected set; }
    private Material RealMaterial;
    
    void Awake() {
        MeshRenderer meshRenderer = this.GetComponent<MeshRenderer>();
        this.RealMaterial = meshRenderer.sharedMaterial;
        this.MyMaterial = new Material(this.RealMaterial);
        meshRenderer.material = this.MyMaterial;
    }

    /// <summary>
    /// The copy belongs to this component and is destroyed with it.
    /// </summary>
    void OnDestroy() {
        if(MyMaterial != null) {
            Destroy(MyMaterial);
            MyMaterial = null;
        }
    }
}
