/*
 * Creates a copy of the configuration panel prefab under this object each time it is enabled, and
 * destroys that copy when disabled.
 */
using UnityEngine;

public class ActivateNewDiskConfig : MonoBehaviour {

	public GameObject DiskConfigPanel;
	GameObject panel;

	void OnEnable () {
        panel = Instantiate (DiskConfigPanel);
			panel.transform.parent = this.transform;
			panel.transform.localScale = new Vector3 (1, 1, 1);
			panel.GetComponent<RectTransform>().anchoredPosition =  new Vector3(50, 0, 0);
	}
	void OnDisable () {
		Destroy (panel.gameObject);
	}
}
