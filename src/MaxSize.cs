/*
 * Each frame, in the editor too, caps this RectTransform's size at sizeFit's size on locked axes.
 * It never enlarges.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MaxSize : MonoBehaviour
{
	public bool lockWidth;
	public bool lockHeight;
	public RectTransform sizeFit;

	private RectTransform myTransform;

	public Vector2 l1size;
	public Vector2 l2size;

	void Start(){
		myTransform = GetComponent<RectTransform>();
	}

	void Update()
	{
		bool apply = false;
		Vector2 size = myTransform.sizeDelta;
		Vector2 fitsize = sizeFit.sizeDelta;
		
		// Both sizes are copied into public fields every frame.
		l1size = size;
		l2size = fitsize;

		if (lockWidth) {
			if (size.x > fitsize.x) {
				apply = true;
				size.x = fitsize.x;
			}
		}

		if (lockHeight) {
			if (size.y > fitsize.y) {
				apply = true;
				size.y = fitsize.y;
			}
		}

		// The size is written only when an axis was clamped.
		if (apply) {
			myTransform.sizeDelta = size;
		}
	}
}
