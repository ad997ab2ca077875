/*
 * Keeps one persistent InfoContainer that maps each disk part to a colour. Any later copy destroys
 * its own GameObject in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfoContainer : MonoBehaviour {
	public static InfoContainer Instance = null;

	public Dictionary<DiskPart.DiskPartEnum, Color> DiskColors;

	void Awake ()
    {
		if (Instance != null)
		{
			Destroy (gameObject);
		}
        else
        {
			DiskColors = new Dictionary<DiskPart.DiskPartEnum, Color>();
			DontDestroyOnLoad (gameObject);
			Instance = this;
		}
	}
}
