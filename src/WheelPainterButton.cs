/*
 * Button for one disk part: a click asks Container to select MyPart, and SetSelected switches the
 * text colour and sprite between the normal and selected looks.
 */
using UnityEngine;
using UnityEngine.UI;

public class WheelPainterButton : MonoBehaviour {
	[System.NonSerialized]
	public Button MyButton;
	[System.NonSerialized]
	public Text ButtonText;
	[System.NonSerialized]
	public Image ButtonImage;
	public Sprite NormalImage;
	public Sprite SelectedImage;
	/// <summary>
	/// Not serialized, so it must be assigned from code before the first click reaches the
	/// listener.
	/// </summary>
	[System.NonSerialized]
	public WheelPainterButtonsContainer Container;
	public DiskPart.DiskPartEnum MyPart = DiskPart.DiskPartEnum.Unknown;

	public Color TextColor = new Color(0,0,0,1f);
	public Color TextSelectedColor = new Color(1,1,1,1f);

	void Awake () 
	{
		MyButton = GetComponent<Button>();
		ButtonText = MyButton.GetComponentInChildren<Text>();
		ButtonImage = MyButton.gameObject.GetComponent<Image>();

		MyButton.onClick.AddListener(() => 
			{
				Container.SelectPart(MyPart);
			});
	}

	public void SetSelected(bool selected)
	{
		ButtonText.color = selected ? TextSelectedColor : TextColor;
		ButtonImage.sprite = selected ? SelectedImage : NormalImage;
	}
}
