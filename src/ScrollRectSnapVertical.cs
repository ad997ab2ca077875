/*
 * Vertical snap list: on each frame it finds the button nearest to center, eases the panel toward
 * that button while it is not being dragged, and reports the choice to the shared disk API as the
 * radius filter. StartDrag and EndDrag pause and resume the snapping.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectSnapVertical : MonoBehaviour {

	public RectTransform panel;

	public Button[] bttn;

	public RectTransform center;

	private float[] distance;

	private bool dragging = false;
	private int bttnDistance;

	public int currentButton = 1;
	public int startButton = 1;
	private int minButtonNum;

	private bool filter = false;

    private int _currentButton;
    public int test;

	void Start () {
		distance = new float[bttn.Length];
		// Needs at least two buttons; their spacing, truncated to an int, is the snap step used
		// with LerpToBttn.
		bttnDistance = (int)Mathf.Abs(bttn[1].GetComponent<RectTransform>().anchoredPosition.y - bttn[0].GetComponent<RectTransform>().anchoredPosition.y);
	    SetButton(startButton);
    }

	void Update () 
	{
	    if (test == 1)
	    {
	        SetButton(1);
	        test = 0;
        }
		for(int i = 0; i < bttn.Length; i ++)
		{
			distance[i] = Mathf.Abs(center.transform.position.y - bttn[i].transform.position.y);
		}
		float minDistance = Mathf.Min(distance);
		// When distances are equal, the last matching index wins, since the loop keeps overwriting
		// minButtonNum.
		for(int a = 0; a < bttn.Length; a++)
		{
			if(minDistance == distance[a])
			{
				minButtonNum = a;
				if(currentButton != minButtonNum)
				{
					filter = true;
					// The stored value is the index plus 15, which the size filter uses; MoveDown
					// subtracts 15 to get the 1-based button one row before it.
					currentButton = minButtonNum+15;
				}
			}
		}

		if(!dragging)
		{
			LerpToBttn(minButtonNum * -bttnDistance);
			if(filter == true)
			{
				// _currentButton holds the last value sent, so UpdateBrands and RadiusFilter run
				// only when that value changes.
				if (_currentButton != currentButton)
				{
					RootContainer.RC.DiskApi.UpdateBrands(currentButton);
					RootContainer.RC.DiskApi.RadiusFilter = currentButton;
				}
                
				_currentButton = currentButton;

				filter = false;
			}
			
		}

	}

	void LerpToBttn(int position)
	{
		// Each frame moves a fraction deltaTime*20 of the remaining gap, about a third at 60 fps.
		float newY = Mathf.Lerp(panel.anchoredPosition.y, position, Time.deltaTime * 20);
		Vector2 newPosition = new Vector2(panel.anchoredPosition.x, newY);

		panel.anchoredPosition = newPosition;


	}

	public void StartDrag()
	{
		dragging = true;
	}

	public void EndDrag()
	{
		dragging = false;
	}

	public void SetButton(int button)
	{
		// Uses a fixed step of 357 rather than bttnDistance; button 3 gives y = -714 and button 1
		// gives 0.
		panel.anchoredPosition = new Vector2(0,(button-1)*-357);
	}

	public void MoveUp()
	{
		SetButton(1);
	}

	public void MoveDown()
	{
		SetButton(currentButton-15);
	}
}
