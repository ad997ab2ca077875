/*
 * Shows a value between 0 and MaxValue as a resized line and a percentage label, fading its
 * CanvasGroup in on each change and out at zero or completion when the hide flags allow.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class ProgressBar : MonoBehaviour {
	private CanvasGroup MyGroup;
	public RectTransform FullLine;
	public RectTransform ProgLine;
	public Text ProcText;

	public float MaxValue = 100;

	/// <summary>
	/// Starts at -1 so the SetProgress(0) in Start is never skipped by the equality check.
	/// </summary>
	private float Value = -1;

	public bool HideOnComplete = true;
	public bool HideOnZero = true;
	public float ShowDuration = 0.3f;
	public float HideDuration = 1f;
	public float ChangeDuration = 0.1f;

	void Awake () {
		MyGroup = GetComponent<CanvasGroup>();
	}

	void Start () {
		SetProgress(0);
	}

	public void SetProgress (float value)
	{
		if (value == Value)
		{
			return;
		}
		value = Mathf.Clamp(value, 0, MaxValue);
		Value = value;
		UpdateValue();
	}

	void UpdateValue ()
	{
		// Replaced with 1 so the divisions below never divide by zero.
		if (MaxValue == 0)
		{
			MaxValue = 1;
		}
		Show();
		if (Value <= 0 && HideOnZero)
		{
			Hide();
		}
		if (Value >= MaxValue && HideOnComplete)
		{
			Hide();
		}
		// Example: Value 42, MaxValue 100 and a FullLine width of 300 give a width of 126, tweened
		// over ChangeDuration, and the label "42.0%".
		var progress = Value/MaxValue * FullLine.sizeDelta.x;
		var newSize = new Vector2(progress, FullLine.sizeDelta.y);
		ProgLine.DOSizeDelta(newSize, ChangeDuration);
		ProcText.text = string.Format("{0:0.0}%", (Value / MaxValue * 100f));
	}

	void Hide ()
	{
		MyGroup.DOFade(0, HideDuration);
	}

	void Show ()
	{
		MyGroup.DOFade(1, ShowDuration);
	}
}
