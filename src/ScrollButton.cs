/*
 * Button hook that snaps the parent ScrollRectSnapVertical to ButtonN, a 1-based position, when
 * SetPosition is called.
 */
using UnityEngine;

public class ScrollButton : MonoBehaviour {
    ScrollRectSnapVertical ScrollRect;
    public int ButtonN;

    void Start() {
        ScrollRect = transform.GetComponentInParent<ScrollRectSnapVertical>();
    }

    public void SetPosition()
    {
        ScrollRect.SetButton(ButtonN);
    }
}
