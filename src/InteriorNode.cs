/*
 * Models a hierarchy of customizable interior parts. BuildChilds links nodes down the transform
 * tree to their parent and the shared InteriorTree. Awake picks the renderers a node colors and
 * attaches a tappable mark. SetTC checks a texture and color pair and writes the color's material
 * to those renderers, while SelectMe passes a selection to the tree.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
[Serializable]
public class NodeTexture
{
    public InteriorTexture texture;
    public List<InteriorColor> AvailableColors;

    public NodeTexture()
    {
    }
}

public class InteriorNode : MonoBehaviour
{
    protected MeshRenderer[] renderers;

    public InteriorTree ParentTree;
    public List<InteriorNode> Children;

    public List<NodeTexture> AvailableTextures;

    public InteriorNode Parent;

    public GameObject Mark;
    protected InteriorMark markComponent;
    public string partName = string.Empty;

    public InteriorNode()
    {
    }

    /// <summary>
    /// Does nothing when Mark was unset or Awake has not run yet.
    /// </summary>
    public void SetMarkEnabled(bool enable)
    {
        if (markComponent != null)
        {
            markComponent.SetEnabled(enable);
        }
    }

    public InteriorTexture CurrentTexture
    {
        get;
        protected set;
    }
    public InteriorColor CurrentColor
    {
        get; protected set;
    }
   

    /// <summary>
    /// Same test Awake uses; a node whose Children is still unbuilt also counts as an end.
    /// </summary>
    public bool IsEndPath()
    {
        if (this.Children == null || this.Children.Count <= 1)
        {
            return true;
        }
        return false;
    }

    [ContextMenu("Select")]
    public void SelectMe()
    {
        if (ParentTree == null)
        {
            throw new NullReferenceException("ParentTree");
        }

        ParentTree.SelectNode(this);
    }

    /// <summary>
    /// Replaces Children on each call. A direct child with no InteriorNode is skipped with its
    /// whole subtree, since recursion only follows nodes. ParentTree must be set here first, as it
    /// is copied down.
    /// </summary>
    public void BuildChilds()
    {
        this.Children = new List<InteriorNode>();
        foreach (Transform trChild in this.transform)
        {
            InteriorNode chNode = trChild.GetComponent<InteriorNode>();
            if (chNode == null)
            {
                continue;
            }
            chNode.Parent = this;
            chNode.ParentTree = this.ParentTree;
            this.Children.Add(chNode);
            chNode.BuildChilds();
        }
    }

    /// <summary>
    /// Every check runs before any state changes, so a throwing call leaves the current texture,
    /// color and materials as they were. The color index only proves membership and is not used
    /// further.
    /// </summary>
    public void SetTC(InteriorTexture tex, InteriorColor color)
    {
        // renderers is filled only in Awake at play time, so calls before that throw here.
        if (this.renderers == null || this.renderers.Length <= 0)
        {
            throw new NullReferenceException("This part has no renderer");
        }
        if (tex == null)
        {
            throw new ArgumentNullException("Texture for SetTC");
        }
        if (color == null)
        {
            throw new ArgumentNullException("Color for SetTC");
        }
        if (!tex.IsValid())
        {
            throw new ArgumentException("Texture for SetTC has no colors");
        }
        int colorIdx = tex.GetColorIdx(color);
        if (colorIdx == -1)
        {
            throw new ArgumentException("Texture has no specified color");
        }
        this.CurrentTexture = tex;
        this.CurrentColor = color;
        for (int r = 0; r < this.renderers.Length; r++)
        {
            if (this.renderers[r] != null)
            {
                this.renderers[r].sharedMaterial = color.ColorMaterial;
            }
        }
    }

    private void Awake()
    {
        if (Application.isPlaying)
        {
            // An end-of-path node (one child or none) colors every renderer under it; a node with
            // more children colors only its own renderer. Children must be filled in before Awake
            // for this to pick correctly.
            if (this.Children == null || this.Children.Count <= 1)
            {
                this.renderers = base.GetComponentsInChildren<MeshRenderer>();
            }
            else
            {
                this.renderers = new MeshRenderer[]
                {
                    base.GetComponent<MeshRenderer>()
                };
            }
            // The mark component is created at runtime; SetNode follows so Tap can reach this
            // node.
            if (Mark != null)
            {
                this.markComponent = this.Mark.AddComponent<InteriorMark>();
                this.markComponent.SetNode(this);
            }
        }
    }
}
