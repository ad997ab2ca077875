/*
 * Shows one interior texture on a stated button. SetTexture loads the texture's icons into the
 * first item's default and active sprites, and a UI click is passed on through Clicked with this
 * button and its texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class InteriorTextureBtn : StatedButton 
{
	public InteriorTexture Texture { get; protected set; }
	public UnityEngine.Events.UnityAction<InteriorTextureBtn, InteriorTexture> Clicked;
	public UnityEngine.UI.Button MyBtn;

	/// <summary>
	/// Uses a Button on the same object when none is assigned, then routes its clicks to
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
			Clicked.Invoke (this, Texture);
		}
	}

	public void SetTexture(InteriorTexture tex)
	{
		Texture = tex;

		var item = Items [0];

		if (tex.SelectedIcon != null)
			item.ActiveImage = Util.SpriteFromTexture (Texture.SelectedIcon);

		if (tex.Icon != null) {

			item.DefaultImage = Util.SpriteFromTexture (Texture.Icon);	
		}

		// Reapplies the current state so the new sprites appear right away.
		SetState (CurrentState);

	}

	void OnDestroy()
	{
		// Sprites built in SetTexture belong to this button and are destroyed with it.
		var item = Items [0];
		if (item.DefaultImage != null)
			Destroy (item.DefaultImage);

		if (item.ActiveImage != null)
			Destroy (item.ActiveImage);

	}

}
