/*
 * Describes a brake kit and fits one onto the four wheel mounts held by
 * RootContainer.RC.instalDisks. InstalBrakes hides each mount's current children while keeping
 * their support rotation. It clones the front prefab onto both front mounts and the back prefab
 * onto both rear ones, mirroring the right-side copies, and records the new support and "stoyka"
 * parts on instalDisks. It then has the brakes painter find the new paint parts, optionally
 * restores the saved colours, and writes the current colours back under "BrakesColor". GetBrakes
 * reads a kit saved as JSON under "Brakes".
 */
using UnityEngine;
using System;

[Serializable] 
public class Brakes : MonoBehaviour {

	public int id;
	/// <summary>
	/// Declared here, this field hides the inherited object name, so JSON read by GetBrakes fills
	/// this field and not the GameObject's name.
	/// </summary>
	public string name;
	public Sprite image;
	public GameObject frontBrake;
	public GameObject backBrake;
	public GameObject support;

    /// <summary>
    /// Returns null when nothing was stored under "Brakes"; otherwise the stored JSON is applied to
    /// a new Brakes on a new object (the engine makes no component from JSON alone).
    /// </summary>
    public static Brakes GetBrakes()
    {
        if (!PlayerPrefs.HasKey("Brakes"))
            return null;

        Brakes brakes = new GameObject("Brakes").AddComponent<Brakes>();

        JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString("Brakes"), brakes);

        return brakes;
    }

    public static void InstalBrakes(GameObject brake_fl, GameObject brake_bl, bool loadColors = true)
	{
		// With the flag off or either prefab missing, nothing changes: mounts, saved colours and
		// painter state stay as they were.
		if (RootContainer.RC.instalDisks.EnableNewBrakes == false || brake_fl == null || brake_bl == null) 
			return;

		// Mount scales go back to one first, so a mount's own scale does not enlarge or shrink the
		// clone fitted to it.
		RootContainer.RC.instalDisks.fl.transform.localScale = Vector3.one;
		RootContainer.RC.instalDisks.fr.transform.localScale = Vector3.one;
		RootContainer.RC.instalDisks.bl.transform.localScale = Vector3.one;
		RootContainer.RC.instalDisks.br.transform.localScale = Vector3.one;

		// GetComponentInChildren<Transform>() returns the mount's own Transform, and enumerating a
		// Transform yields its direct children, so this hides each direct child. A child named
		// like a support leaves its world rotation in supportRot[0]; slots 1, 2 and 3 belong to
		// fr, bl and br. If no child matches, the slot keeps its earlier value.
		foreach (Transform child in RootContainer.RC.instalDisks.fl.GetComponentInChildren<Transform>()) {
			if (child.gameObject.name.Contains ("support") || child.gameObject.name.Contains ("suport") || child.gameObject.name.Contains ("brembo_paint-red")) {
				RootContainer.RC.instalDisks.supportRot [0] = child.rotation;
			}
			child.gameObject.SetActive (false);
		}
		foreach (Transform child in RootContainer.RC.instalDisks.fr.GetComponentInChildren<Transform>()) {
			if (child.gameObject.name.Contains ("support") || child.gameObject.name.Contains ("suport") || child.gameObject.name.Contains ("brembo_paint-red")) {
				RootContainer.RC.instalDisks.supportRot [1] = child.rotation;
			}
			child.gameObject.SetActive (false);
		}
		foreach (Transform child in RootContainer.RC.instalDisks.bl.GetComponentInChildren<Transform>()) {
			if (child.gameObject.name.Contains ("support") || child.gameObject.name.Contains ("suport") || child.gameObject.name.Contains ("brembo_paint-red")) {
				RootContainer.RC.instalDisks.supportRot [2] = child.rotation;
			}
			child.gameObject.SetActive(false);
		}
		foreach (Transform child in RootContainer.RC.instalDisks.br.GetComponentInChildren<Transform>()) {
			if (child.gameObject.name.Contains ("support") || child.gameObject.name.Contains ("suport") || child.gameObject.name.Contains ("brembo_paint-red")) {
				RootContainer.RC.instalDisks.supportRot [3] = child.rotation;
			}
			child.gameObject.SetActive(false);
		}

		// The front-left mount gets the front prefab at normal scale; each copy is named by the
		// mount it is fitted to.
		GameObject brakes_fl = GameObject.Instantiate (brake_fl);
		// Assigning parent keeps the world placement, so position and scale are set locally
		// afterwards; the rotation copies the mount's world rotation.
		brakes_fl.transform.parent = RootContainer.RC.instalDisks.fl.transform;
		brakes_fl.transform.localPosition = Vector3.zero;
		brakes_fl.transform.rotation = RootContainer.RC.instalDisks.fl.transform.rotation;
		brakes_fl.transform.localScale = new Vector3 (1, 1, 1);

		// GetComponentsInChildren walks every descendant, including the clone's root, pointing
		// each mesh at the disk reflection probe.
		foreach (Transform child in brakes_fl.GetComponentsInChildren<Transform>()) {

			if (child.gameObject.GetComponent<MeshRenderer> ()) {
				child.gameObject.GetComponent<MeshRenderer> ().probeAnchor = RootContainer.RC.instalDisks.brakesPainter.DiskReflection.gameObject.transform;
			}
			if (child.gameObject.name.Contains ("rotMeshFR") == true) {
				child.gameObject.name = "rotMeshFR";
			}
            // Each "stoyka" part is recorded for this mount and squeezed to 0.9 along local z;
            // with several matches, the last one found is kept.
            if (child.gameObject.name.Contains("stoyka"))
            {
                RootContainer.RC.instalDisks.Stoyka_FL = child.gameObject;
                RootContainer.RC.instalDisks.Stoyka_FL.GetComponent<Transform>().localScale = new Vector3(1, 1, 0.9f);
            }
		}

		// Only direct children are scanned here; the one tagged "support" takes the rotation saved
		// from the part it replaces, so the chosen angle survives a kit change.
		foreach (Transform child in brakes_fl.GetComponentInChildren<Transform> ()) {
			if (child.gameObject.tag == "support") {
				RootContainer.RC.instalDisks.fl_support = child.gameObject;
				RootContainer.RC.instalDisks.fl_support.transform.rotation = RootContainer.RC.instalDisks.supportRot [0];

			}
		}


		GameObject brakes_fr = GameObject.Instantiate (brake_fl);
		brakes_fr.transform.parent = RootContainer.RC.instalDisks.fr.transform;
		brakes_fr.transform.localPosition = Vector3.zero;
		brakes_fr.transform.localScale = new Vector3 (-1, 1, 1);
		brakes_fr.transform.rotation = RootContainer.RC.instalDisks.fr.transform.rotation;

		foreach (Transform child in brakes_fr.GetComponentsInChildren<Transform>()) {

			if (child.gameObject.GetComponent<MeshRenderer> ()) {
				child.gameObject.GetComponent<MeshRenderer> ().probeAnchor = RootContainer.RC.instalDisks.brakesPainter.DiskReflection.gameObject.transform;
			}
			// Together with the root's negative x, a -1 z gives two negated axes, which is a
			// rotation rather than a reflection, so the label does not appear mirrored.
			if (child.gameObject.tag == "support_label_paint") {
				child.localScale = new Vector3 (1,1,-1);
			}
            if (child.gameObject.name.Contains("stoyka"))
            {
                RootContainer.RC.instalDisks.Stoyka_FR = child.gameObject;
                RootContainer.RC.instalDisks.Stoyka_FR.GetComponent<Transform>().localScale = new Vector3(1, 1, 0.9f);
            }
		}

		foreach (Transform child in brakes_fr.GetComponentInChildren<Transform> ()) {
			if (child.gameObject.tag == "support") {
				RootContainer.RC.instalDisks.fr_support = child.gameObject;
				RootContainer.RC.instalDisks.fr_support.transform.rotation = RootContainer.RC.instalDisks.supportRot [1];
			}
			// Only direct children are renamed here, from "rotMeshFL" to "rotMeshFR", on this
			// right-side copy.
			if (child.gameObject.name.Contains ("rotMeshFL") == true) {
				child.gameObject.name = "rotMeshFR";
			}
		}

		GameObject brakes_bl = GameObject.Instantiate (brake_bl);
		brakes_bl.transform.parent  = RootContainer.RC.instalDisks.bl.transform;
		brakes_bl.transform.localPosition = Vector3.zero;
		brakes_bl.transform.rotation = RootContainer.RC.instalDisks.bl.transform.rotation;
		brakes_bl.transform.localScale = new Vector3 (1, 1, 1);

		foreach (Transform child in brakes_bl.GetComponentsInChildren<Transform>()) {

			if (child.gameObject.GetComponent<MeshRenderer> ()) {
				child.gameObject.GetComponent<MeshRenderer> ().probeAnchor = RootContainer.RC.instalDisks.brakesPainter.DiskReflection.gameObject.transform;
			}
			// On the rear-left copy, a descendant containing "rotMeshFR" is renamed "rotMeshBR".
			if (child.gameObject.name.Contains ("rotMeshFR") == true) {
				child.gameObject.name = "rotMeshBR";
			}
            if (child.gameObject.name.Contains("stoyka"))
            {
                RootContainer.RC.instalDisks.Stoyka_BL = child.gameObject;
                RootContainer.RC.instalDisks.Stoyka_BL.GetComponent<Transform>().localScale = new Vector3(1, 1, 0.9f);
            }
		}

		foreach (Transform child in brakes_bl.GetComponentInChildren<Transform> ()) {
			if (child.gameObject.tag == "support") {
				RootContainer.RC.instalDisks.bl_support = child.gameObject;
				RootContainer.RC.instalDisks.bl_support.transform.rotation = RootContainer.RC.instalDisks.supportRot [2];
			}
		}
			
		GameObject brakes_br = GameObject.Instantiate (brake_bl);
		brakes_br.transform.parent  = RootContainer.RC.instalDisks.br.transform;
		brakes_br.transform.localPosition = Vector3.zero;
		brakes_br.transform.localScale = new Vector3 (-1, 1, 1);
		brakes_br.transform.rotation = RootContainer.RC.instalDisks.br.transform.rotation;

		foreach (Transform child in brakes_br.GetComponentsInChildren<Transform>()) {
			if (child.gameObject.GetComponent<MeshRenderer> ()) {
				child.gameObject.GetComponent<MeshRenderer> ().probeAnchor = RootContainer.RC.instalDisks.brakesPainter.DiskReflection.gameObject.transform;
			}
			if (child.gameObject.tag == "support_label_paint") {
				child.localScale = new Vector3 (1,1,-1);
			}
		}

		foreach (Transform child in brakes_br.GetComponentInChildren<Transform> ()) {
			if (child.gameObject.tag == "support") {
				RootContainer.RC.instalDisks.br_support = child.gameObject;
				RootContainer.RC.instalDisks.br_support.transform.rotation = RootContainer.RC.instalDisks.supportRot [3];
			}
			if (child.gameObject.name.Contains ("rotMeshBL") == true) {
				child.gameObject.name = "rotMeshBR";
			}
            if (child.gameObject.name.Contains("stoyka"))
            {
                RootContainer.RC.instalDisks.Stoyka_BR = child.gameObject;
                RootContainer.RC.instalDisks.Stoyka_BR.GetComponent<Transform>().localScale = new Vector3(1, 1, 0.9f);
            }
		}
	
		// FindParts reads the fl_support to br_support objects just stored on instalDisks, so it
		// must run after all four clones are fitted; it replaces the painter's part references
		// with the tagged paint and label children.
		RootContainer.RC.instalDisks.brakesPainter.FindParts ();
		// The glossy material is taken from the newly fitted front-left paint part, so choosing
		// Glossy later returns to this kit's own material; Renderer.material gives that renderer's
		// own material instance.
		RootContainer.RC.instalDisks.brakesPainter.Glossy = RootContainer.RC.instalDisks.brakesPainter.fl_support.GetComponent<Renderer> ().material;

        if (loadColors)
        {
            // With loadColors false, the clones keep their prefab colours, and those are what the
            // save below records.
            RootContainer.RC.BrakesPainter.LoadColors();
        }

		// The current front-left colours and the material index in CurrentColor are written back,
		// so the stored record matches what is now shown.
		PlayerPrefs.SetString("BrakesColor", JsonUtility.ToJson (new BrakesPaint (RootContainer.RC.instalDisks.brakesPainter.fl_support.GetComponent<Renderer> ().material.color,
			RootContainer.RC.instalDisks.brakesPainter.fl_logo.GetComponent<Renderer> ().material.color, RootContainer.RC.instalDisks.brakesPainter.CurrentColor)));
		PlayerPrefs.Save ();
    }
}
