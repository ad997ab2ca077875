/*
 * Builds the texture and colour pickers for the selected interior node. A node selection fills
 * TexturesRoot with one button per available texture and auto-picks the first. Picking a texture
 * rebuilds ColorsRoot, and picking a colour applies that texture and colour to the node.
 * SetupInterior decides which salon InteriorRoot installs and hides the panel when there is none.
 * prevTexBtns and prevColorBtns mirror the live buttons so that exactly the clicked one is shown
 * as selected.
 */
using UnityEngine;
using System.Collections.Generic;

public class InteriorPanel : MonoBehaviour 
{
	#region Public Members

	public RectTransform TexturesRoot;
	public RectTransform ColorsRoot;

	public InteriorColorBtn ColorButtonPrefab;
	public InteriorTextureBtn TextureButtonPrefab;

	public InteriorNode currentNode;

	public SalonData currentSalon { get; protected set; }

	public LangString TextureName;

	public GameObject backButton;

	public InteriorRoot interiorRoot;

	public Material markMaterial;

	#endregion

	#region Internal Members

	protected CanvasFader fader;

	protected List<InteriorTextureBtn> prevTexBtns;
	protected List<InteriorColorBtn> prevColorBtns;

	#endregion

	void Awake ()
	{
		fader = GetComponent<CanvasFader> ();
		prevTexBtns = new List<InteriorTextureBtn> ();
		prevColorBtns = new List<InteriorColorBtn> ();
	}

	// Use this for initialization
	void Start () 
	{


		// Clears any placeholder buttons left in the layout at scene start.
		foreach (Transform t in TexturesRoot) 
		{
			Destroy (t.gameObject);
		}

		foreach (Transform t in ColorsRoot) 
		{
			Destroy (t.gameObject);
		}
	}

	/// <summary>
	/// Текстура выбранна 
	/// </summary>
	protected void TexBtn_Clicked (InteriorTextureBtn button, InteriorTexture texture)
	{


		// Colours only make sense for a node, so texture clicks are ignored until one is selected.
		if (currentNode == null) {
			return;
		}

		foreach (var b in prevTexBtns) 
		{
			b.SetState (b == button);
		}


		foreach (Transform t in ColorsRoot) 
		{
			Destroy (t.gameObject);
		}

		// The destroyed colour buttons are dropped here, so a later ColorSelected only touches
		// buttons of the new texture.
		prevColorBtns.Clear();

		TextureName.SetText (texture.TextureName);

		Debug.LogFormat ("Texture Selected {0}", texture.Colors.Count);

		foreach (var c in texture.Colors)
		{
			var colorBtn = Instantiate (ColorButtonPrefab);
			colorBtn.transform.SetParent (ColorsRoot);
			colorBtn.SetColor (c);

			colorBtn.transform.localScale = Vector3.one;

			colorBtn.Clicked += ColorSelected;
			prevColorBtns.Add (colorBtn);
		}
	}

	void ColorSelected(InteriorColorBtn button, InteriorColor color)
	{
		foreach (var b in prevColorBtns) 
		{
			b.SetState (button == b);
		}


		if (currentNode == null) {
			Debug.LogWarning ("No node selected");
			return;
		}

		// The colour carries its owning texture, which InteriorTexture.Awake assigns, so both
		// reach the node together.
		currentNode.SetTC (color.MyTexture, color);
	}

	public void SelectNode(InteriorNode node)
	{
		// A null node just clears the selection and keeps the old buttons on screen.
		if (node == null) 
		{
			currentNode = null;
			return;
		}

		Debug.Log ("node selected");

		currentNode = node;

		foreach (Transform t in TexturesRoot) 
		{
			Destroy (t.gameObject);
		}

		foreach (Transform t in ColorsRoot) 
		{
			Destroy (t.gameObject);
		}

		prevColorBtns.Clear ();
		prevTexBtns.Clear ();

		// Texture buttons are listed only for nodes with a children list of at most one entry.
		// Other nodes leave both pickers empty.
		if ((node.Children != null) && (node.Children.Count <= 1)) 
		{
			

			foreach (var t in node.AvailableTextures) 
			{
				var textureBtn = Instantiate (TextureButtonPrefab);
				textureBtn.SetTexture (t.texture);
				textureBtn.transform.SetParent (TexturesRoot);

				textureBtn.transform.localScale = Vector3.one;

				textureBtn.Clicked += TexBtn_Clicked;

				prevTexBtns.Add (textureBtn);
			}

			if (prevTexBtns.Count > 0) 
			{
				// Auto-selects the first texture so its colours appear without an extra click.
				TexBtn_Clicked (prevTexBtns [0], prevTexBtns[0].Texture);
			}
		}
	}

	public bool CanSelectBack()
	{
		// The root node has no Parent, so Back is offered only below it.
		return (currentNode != null && currentNode.Parent != null);
	}

	public void SelectBack()
	{
		if (!CanSelectBack ()) 
		{
			return;
		}

		interiorRoot.interiorObject.Tree.SelectNode (currentNode.Parent);
	}

	public void HandleNodeSelected(InteriorNode node)
	{
		SelectNode (node);
		backButton.SetActive (CanSelectBack ());

	}

	public void InteriorInstalled (InteriorObject interior)
	{
		interior.NodeSelected += HandleNodeSelected;
		// Selecting the root right away fires NodeSelected, which fills the panel for the new
		// interior.
		interior.Tree.SelectNode (interior.Tree.rootNode);
	}

	public void SetupInterior(SalonData salon)
	{
		// An invalid salon counts as none. For example, a salon failing IsValid is logged, the
		// panel is hidden, and null is installed, which hides the interior.
		if (salon != null && !salon.IsValid ()) 
		{
			Debug.LogFormat ("Setting to null, is not valid. {0}", JsonUtility.ToJson (salon));
			salon = null;
		}


		if (salon == null) 
		{
			Show (false);
		} 
		else 
		{
		}


		// Reference equality, so two nulls in a row also skip the reinstall.
		if (currentSalon == salon) {
			Debug.LogFormat ("Will no install duplicated salon ({0})", JsonUtility.ToJson (salon));
			return;
		}

		currentSalon = salon;

		interiorRoot.Install (currentSalon);
	}

	public void Show(bool enable)
	{
		if (enable) {
			fader.Show ();
		} else {
			fader.Hide ();
		}
	}


}
