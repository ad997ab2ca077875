/*
 * Switches a horizontal layout between centered and left-anchored according to its child count,
 * re-checking in every LateUpdate and once on enable so the change applies without waiting a
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(HorizontalLayoutGroup))]
public class PanelCenterer : MonoBehaviour {
    HorizontalLayoutGroup layout;
    RectTransform rect;
    public bool addBackButtonPadding;
    int xPadding;
    public int centerIfLessThan = 4;
    public int backButtonPadding = 100;

    void Awake () {
        layout = GetComponent<HorizontalLayoutGroup>();
        rect = GetComponent<RectTransform>();
        // The base left padding is captured once, so backButtonPadding is added to this base each
        // time rather than piling up.
        xPadding = layout.padding.left;
    }

    void OnEnable() {
        LateUpdate ();
    }

    void LateUpdate () {
        var childs = transform.childCount;
        var newPivot = rect.pivot;
        // transform.childCount includes inactive children; with the default of 4, three children
        // give pivot 0.5 and four give pivot 0 plus the extra padding.
        if (childs < centerIfLessThan) {
            newPivot.x = 0.5f;
            if (addBackButtonPadding) {
                layout.padding.left = xPadding;
            }
        } else {
            newPivot.x = 0f;
            if (addBackButtonPadding) {
                layout.padding.left = xPadding + backButtonPadding;
            }
        }
        rect.pivot = newPivot;
    }
}
