/*
 * Runtime component added to an instantiated interior prefab. On Awake it takes the camera
 * transform as the second child of the first child and relays the tree's node selections through
 * NodeSelected.
 */
using UnityEngine;

public class InteriorObject : MonoBehaviour
{

	public UnityEngine.Events.UnityAction<InteriorNode> NodeSelected;

	public InteriorTree Tree;
	public Transform CameraTransform;
	public SalonData Salon { get; set; }


	// Use this for initialization
	void Awake () 
	{

		var root = transform.GetChild (0);
		Tree = GetComponent<InteriorTree> ();


		Tree.nodeSelected += Tree_NodeSelected;
		CameraTransform = root.GetChild (1);
	}

	private void RemoveComponent(Transform t, System.Type type)
	{
		
		// Searches t and all its descendants. Only the first match found is destroyed.
		var comp = t.GetComponentInChildren(type);

		if (comp != null)
		{
			Destroy (comp);
		}

	}

	void Tree_NodeSelected (InteriorTree tree, InteriorNode node)
	{
		if (NodeSelected != null) 
		{
			NodeSelected.Invoke (node);	
		}
	}
	
	
}
