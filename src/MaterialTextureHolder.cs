/*
 * Lazily created singleton that owns every MaterialTextureRenderer and disposes them all when it
 * is destroyed, which frees their last rendered textures.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialTextureHolder : MonoBehaviour
{

	static private MaterialTextureHolder _instance = null;

	static public MaterialTextureHolder instance
	{
		get
		{
			// The first access creates a new GameObject carrying this component, so callers never
			// get null.
			if (_instance == null) 
			{
				var go = new GameObject ();
				go.name = "MaterialTextureHolder";
				_instance = go.AddComponent<MaterialTextureHolder> ();
			}

			return _instance;
		}
	}
		
	protected List<MaterialTextureRenderer> renderers;

	void Awake()
	{
		// A second instance destroys its own object. Direct instances are not assigned to
		// _instance; only the accessor sets it.
		if (_instance != null) 
		{
			Destroy (gameObject);
			Debug.LogError("MaterialTextureHolder must be instanced once");
		}

		renderers = new List<MaterialTextureRenderer> ();
	}

	public void Add(MaterialTextureRenderer r)
	{
		renderers.Add (r);
	}

	void OnDestroy()
	{
		// Slots are nulled after disposal, so each renderer is released once.
		for (int i = 0; i < renderers.Count; i++) 
		{
			if (renderers [i] == null) 
			{
				continue;
			}

			renderers [i].Dispose ();
			renderers [i] = null;
		}
	}


}
