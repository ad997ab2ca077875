/*
 * Collects InteriorTexture children and spaces them along local Z. In the editor, outside play
 * mode, the layout is redone every frame. Rebuild also remakes each texture's colour row.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class InteriorTexturesContainer : MonoBehaviour
{
	public List<InteriorTexture> Textures;
	const float Gap = 0.1f;

	void Update ()
	{ 
		if (Application.isEditor && !Application.isPlaying) {
			PlaceTextures ();
		}
	}

	void PlaceTextures()
	{
		if (Textures == null || Textures.Count <= 0)
		{
			return;
		}


		// take depth as current scale
		var texDepth = Textures [0].transform.localScale.z;

		// The start offset uses the first texture's Z scale, but each step uses that texture's
		// first colour width, or 1 when it has none. For example, 2 textures of depth 1 with unit
		// colours start at 0.5 - 2.2 / 2 = -0.6, then 0.5.
		var cur = 0.5f * texDepth - ((Textures.Count * texDepth) + (Textures.Count * Gap))/2f;

		foreach (var t in Textures) 
		{ 
			if (t == null)
			{
				continue;
			}

			float colorw = 1f;

			if (t.Colors != null) 
			{
				if (t.Colors.Count > 0) 
				{
					colorw = t.Colors [0].transform.localScale.x;	
				}
			}

			t.transform.localPosition = new Vector3 (0, 0, cur);
			cur += 1 * colorw + Gap;
		}

	}

	public void Rebuild()
	{
		if (Textures == null) 
		{
			Textures = new List<InteriorTexture> ();
		} 
		else 
		{
			Textures.Clear ();
		}

		foreach(Transform t in this.transform)
		{
			var tex = t.GetComponent<InteriorTexture> ();

			if (tex == null) 
			{
				continue;
			}

			// Each texture's colours are rebuilt before it is added, so the width step in
			// PlaceTextures sees fresh lists.
			tex.Make ();
			Textures.Add (tex);
		}

		PlaceTextures ();

	}
}
