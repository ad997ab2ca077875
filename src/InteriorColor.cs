/*
 * Describes one selectable interior color: a material plus two icons. At play time Awake hides the
 * mesh and, when no icon is set, renders the material into a texture used as both icons. In the
 * editor, OnValidate and edit-mode Update keep ColorMaterial and the renderer's shared material in
 * step.
 */
using UnityEngine;
[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class InteriorColor : MonoBehaviour
{
    public string ColorName;
    public Texture2D Icon;
    public Texture2D SelectedIcon;
    public Material ColorMaterial;

    public InteriorTexture MyTexture
    {
        get;
        set;
    }

    private void Awake()
    {
        if (Application.isPlaying)
        {
            base.GetComponent<MeshRenderer>().enabled = false;
            // An icon is generated only when both are empty; if just one is set, the other stays
            // null.
            if (this.Icon == null && this.SelectedIcon == null)
            {
                MaterialTextureRenderer renderer = new MaterialTextureRenderer();
                // 0x100 is 256, so the generated icon is 256 by 256 pixels.
                renderer.SetSize(0x100, 0x100);
                renderer.SetMaterial(this.ColorMaterial);
                Texture2D tex = renderer.Render();
                this.Icon = tex;
                this.SelectedIcon = tex;
            }
        }
    }

    private void OnValidate()
    {
        this.UpdateMaterial(true);
    }

    private void Update()
    {
        if (Application.isEditor && !Application.isPlaying)
        {
            this.UpdateMaterial(false);
        }
    }

    /// <summary>
    /// onValidate picks the direction. After an Inspector change (true) the field wins and is
    /// pushed to the renderer. In an edit-mode frame (false) the renderer's material wins and is
    /// copied into the field. An empty field is filled from the renderer either way.
    /// </summary>
    private void UpdateMaterial(bool onValidate)
    {
        MeshRenderer meshRenderer = base.GetComponent<MeshRenderer>();
        if (meshRenderer.sharedMaterial != null && this.ColorMaterial == null)
        {
            this.ColorMaterial = meshRenderer.sharedMaterial;
        }
        else if (!onValidate && meshRenderer.sharedMaterial != null && this.ColorMaterial != meshRenderer.sharedMaterial)
        {
            this.ColorMaterial = meshRenderer.sharedMaterial;
        }
        else if (onValidate && this.ColorMaterial != null && this.ColorMaterial != meshRenderer.sharedMaterial)
        {
            meshRenderer.sharedMaterial = this.ColorMaterial;
        }
    }
}
