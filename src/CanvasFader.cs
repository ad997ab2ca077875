/*
 * Fades the required CanvasGroup in or out with a DOTween tween. Raycast blocking and
 * interactivity switch at once, so a hiding canvas stops taking input while it is still fading.
 * Awake applies the start state and raises OnShow or OnHide.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
 
[RequireComponent(typeof(CanvasGroup))]
public class CanvasFader : MonoBehaviour {
 
    public float ShowTime = 0.4f;
    public float HideTime = 0.4f;
 
    public bool ShowOnStart;
 
    public UnityEvent OnShow;
    public UnityEvent OnHide;
 
    void Awake() {
        if (ShowOnStart) {
            Show();
        } else {
            Hide();
        }
    }
 
    public void Show() {
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.DOFade(1, ShowTime);
        canvasGroup.blocksRaycasts = true;
        canvasGroup.interactable = true;
        OnShow.Invoke();
    }
 
    public void Hide() {
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.DOFade(0, HideTime);
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
        OnHide.Invoke();
    }
}
