/*
 * Makes an object a tappable marker for an InteriorNode. Awake gives it the shared mark material,
 * puts it on the layer InteriorCamera raycasts against, and adds a box collider for that raycast
 * to hit. Tap forwards to the node.
 */
using UnityEngine;
public class InteriorMark : MonoBehaviour
{
    public InteriorNode myNode;
    public Collider myCollider;
    public MeshRenderer mr;
    private bool isEnabled;

    public InteriorMark()
    {
        this.isEnabled = true;
    }


    private void Awake()
    {
        this.mr = base.GetComponent<MeshRenderer>();
        this.mr.sharedMaterial = RootContainer.RC.interiorPanel.markMaterial;
        base.gameObject.layer = LayerMask.NameToLayer("InteriorNodeMark");
        this.myCollider = base.gameObject.AddComponent<BoxCollider>();
    }

    public void SetNode(InteriorNode node)
    {
        this.myNode = node;
    }

    public void SetEnabled(bool enable)
    {
        // isEnabled starts true to match the components' default state, so repeat calls change
        // nothing.
        if (this.isEnabled == enable)
        {
            return;
        }
        this.mr.enabled = enable;
        this.myCollider.enabled = enable;
        this.isEnabled = enable;
    }

    public void Tap()
    {
        this.myNode.SelectMe();
    }
}
