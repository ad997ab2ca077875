/*
 * Groups InteriorColor children under one texture and lays them out in a row. In the editor,
 * outside play mode, Make runs every frame to recollect the child colours and space them along
 * local X. In play mode Awake points each colour back to this texture.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class InteriorTexture : MonoBehaviour
{
	public Texture2D Icon;
	public Texture2D  SelectedIcon;
	public string TextureName;

	public List<InteriorColor> Colors;

	const float Gap = 0.1f;

	// Use this for initialization
	void Awake () 
	{
		// Only in play mode, because ExecuteInEditMode also runs Awake in the editor.
		if (Application.isPlaying) 
		{
			foreach (var c in Colors) 
			{
				c.MyTexture = this;
			}
		}
	}
	
	void OnValidate()
	{
		PlaceColors ();
	}

	void Update ()
	{ 
		if (Application.isEditor && !Application.isPlaying) {
			Make ();
		}
	}

	void PlaceColors ()
	{
		
		if (Colors == null || Colors.Count <= 0) 
		{
			return;
		}

		// The first colour's X scale is used as the width of every colour.
		var colorW = Colors [0].transform.localScale.x;

		// Centres the row. For example, 3 colours of width 1 with a 0.1 gap start at 0.5 - (3 +
		// 0.3) / 2 = -1.15, so they sit at -1.15, -0.05 and 1.05.
		var cur = 0.5f * colorW - ((Colors.Count * colorW) + (Colors.Count * Gap))/2f;

			foreach (var c in Colors) 
			{ 
				if (c == null)
				{
					continue;
				}
				c.transform.localPosition = new Vector3 (cur,0,0);
				cur += 1 * colorW + Gap;
			}

	}

	/// <summary>
	/// Rebuilds Colors from the direct children in hierarchy order, so reordering children reorders
	/// the row.
	/// </summary>
	public void Make()
	{
		if (Colors == null) 
		{
			Colors = new List<InteriorColor> ();
		} 
		else 
		{
			Colors.Clear ();
		}

		foreach(Transform t in transform)
		{
			if (t == null) 
			{
				continue;
			}

			var c = t.GetComponent<InteriorColor> ();

			// Children without InteriorColor are skipped; the colours after them are still
			// collected and laid out.
			if (c == null) 
			{
				continue;
			}

			Colors.Add (c);
		}

		PlaceColors ();
	}

	public bool IsValid ()
	{
		if (Colors == null || Colors.Count <= 0)
			return false;

		return true;
	}

	/// <summary>
	/// Returns -1 both for an empty list and for a colour not in it.
	/// </summary>
	public int GetColorIdx(InteriorColor color)
	{
		if (!IsValid ())
			return -1;

		for (int i = 0; i < Colors.Count; i++) {

			if (Colors [i] == color)
				return i;

		}

		return -1;
	}


}
