/*
 * Watches the first touch for a downward swipe that ends in the bottom third of the screen; such a
 * swipe plays the main panel's "downPanel" animation, tells the OrbitCamera on "HorizontalPivot"
 * that it no longer has a panel, and shows buttonOn. Upward swipes change nothing.
 */
using UnityEngine;

public class swipeModMainPanel : MonoBehaviour {
    public GameObject mainPanel;
	public float minSwipeDistY;
    public GameObject buttonOn;

	private Vector2 startPos;

	void Start () {	}
	
	void Update () 
	{
		if(Input.touchCount > 0)
		{
			Touch touch = Input.touches[0];
			
			
			switch (touch.phase) {
				case TouchPhase.Began:
					startPos = touch.position;
					break;
				case TouchPhase.Ended:
				float swipeDistVertical = 0;
			        // Screen.height / 3 is integer division; on a 1920-pixel screen the release
			        // must be at y 640 or lower.
			        if (touch.position.y <= Screen.height / 3)
			        {
			            // Only vertical travel counts, so this is the absolute difference in y.
			            swipeDistVertical = (new Vector3(0, touch.position.y, 0) - new Vector3(0, startPos.y, 0)).magnitude;

			            if (swipeDistVertical > minSwipeDistY)
			                {
			                    float swipeValue = Mathf.Sign (touch.position.y - startPos.y);
			                    if (swipeValue > 0) //up
			                    { }
			                    else if(swipeValue < 0)//down
			                    {
			                        // GameObject.Find runs on each qualifying swipe and needs an
			                        // active object with that name that carries an OrbitCamera.
			                        GameObject target =
			                        GameObject.Find ("HorizontalPivot");
			                        Animator anim = mainPanel.GetComponent<Animator> ();
			                        anim.enabled = true;
			                        anim.Play ("downPanel");
			                        OrbitCamera orbitCamera = target.GetComponent<OrbitCamera>();

			                        orbitCamera.SetHasPanel(false);
                                    buttonOn.SetActive (true);
                        }
                    }
                }
					break;
				
			}
		}
	}


    public void StartCorOffRotCam()
    {
    }

    public void ExitCorOffRotCam()
    {
    }
}
