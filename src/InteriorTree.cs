/*
 * Holds the interior's selectable node hierarchy and shows which nodes can be picked. SelectNode
 * hides the marks of all other nodes, shows the marks under the chosen node, remembers it and
 * raises nodeSelected. BuildTree rebuilds the texture container, links the root to this tree and
 * lists every node under it in AllNodes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class InteriorTree : MonoBehaviour
{
	public List<InteriorNode> AllNodes;
	public InteriorNode rootNode;
	public InteriorTexturesContainer container;

	public UnityEngine.Events.UnityAction<InteriorTree, InteriorNode> nodeSelected;

	protected InteriorNode currentNode;

	public void EnableNode(InteriorNode node, bool enable)
	{
		if (node == null) 
		{
			return;
		}

		// A node without a mark stands for its children, so the flag is pushed down until marked
		// nodes are reached. Marked nodes stop the recursion.
		if (node.Mark == null)
		{
			foreach (var child in node.Children) 
			{
				EnableNode (child, enable);
			}
		} 
		else 
		{
			node.SetMarkEnabled (enable);
		}
	}


	public void SelectNode(InteriorNode node)
	{
		// Null resets to the root with its marks shown, yet listeners receive null, which clears
		// the panel's selection.
		if (node == null) 
		{
			EnableNode (rootNode, true);
			currentNode = rootNode;

			if (nodeSelected != null) 
			{
				nodeSelected.Invoke (this, node);
			}

			return;
		}

		// The disable pass runs first, so the children enabled afterwards stay visible even when a
		// mark-less ancestor recursed into them.
		for (int i = 0; i < AllNodes.Count; i++) {

			var n = AllNodes [i];
			if (n == null || n == node)
			{
				continue;
			}

			EnableNode (n, false);

		}

		// An end-of-path node also hides its own mark. Both branches then show the children.
		if (node.IsEndPath ()) 
		{
			node.SetMarkEnabled (false);


			foreach (var c in node.Children) 
			{
				if (c == null) 
				{
					continue;
				}

				EnableNode (c, true);
			}
		} 
		else 
		{
			foreach (var c in node.Children) 
			{
				if (c == null) 
				{
					continue;
				}

				EnableNode (c, true);
			}
		}

		currentNode = node;

		if (nodeSelected != null) 
		{
			nodeSelected.Invoke (this, node);
		}
	}
		
	public void BuildTree()
	{
		if (rootNode == null) 
		{
			Debug.LogErrorFormat ("No root node.");
			return;
		}

		if (container != null) 
		{
			container.Rebuild ();
		}

		rootNode.ParentTree = this;

		rootNode.BuildChilds ();



		// Requires BuildChilds to have run first. The list includes the root itself.
		AllNodes = rootNode.GetComponentsInChildren<InteriorNode> ().ToList();
	}


}
