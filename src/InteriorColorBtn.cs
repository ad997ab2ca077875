/*
 * Shows one interior colour on a stated button. SetColor loads the colour's icons into the first
 * item's default and active sprites, and a UI click is passed on through Clicked with this button
 * and its colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class InteriorColorBtn : StatedButton 
{
	public InteriorColor Color  { get; protected set; }
	public UnityEngine.Events.UnityAction<InteriorColorBtn, InteriorColor> Clicked;
	public UnityEngine.UI.Button MyBtn;

	/// <summary>
	/// Falls back to a Button on the same object when none is assigned, then routes its clicks to
	/// BtnClicked.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake ();

		if (MyBtn == null) 
		{
			MyBtn = GetComponent<Button> ();
		}

		MyBtn.onClick.AddListener (BtnClicked);
	}

	protected void BtnClicked()
	{
		if (Clicked != null) 
		{
			Clicked.Invoke (this, Color);
		}
	}

	public void SetColor(InteriorColor color)
	{
		Color = color;

		var item = Items [0];

		if (Color.SelectedIcon != null)
			item.ActiveImage = Util.SpriteFromTexture (Color.SelectedIcon);

		if (Color.Icon != null) {

			item.DefaultImage = Util.SpriteFromTexture (Color.Icon);	
		}

		// Reapplies the current state so the new sprites appear at once.
		SetState (CurrentState);

	}

	void OnDestroy()
	{
		// These sprites were built from textures in SetColor, so the button destroys them with
		// itself.
		var item = Items [0];
		if (item.DefaultImage != null)
			Destroy (item.DefaultImage);

		if (item.ActiveImage != null)
			Destroy (item.ActiveImage);

	}

}
