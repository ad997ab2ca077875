/*
 * Shows or hides the main panel through its Animator and keeps the toggle buttons, swipe component
 * and orbit camera in step with it.
 */
using UnityEngine;

public class MainPanelControl : MonoBehaviour {

    public GameObject MainPanel;
    public GameObject ButtonOn;
    public GameObject ButtonOff;
    public OrbitCamera OrbitCameraPanel;

    private Animator panelAnimator;
    private swipeModMainPanel swipeMod;



	public CanvasFader Fader;


    /// <summary>
    /// Both components must sit on MainPanel; they are fetched once here and reused by every
    /// SetEnabled call.
    /// </summary>
    private void Awake()
    {
        panelAnimator = MainPanel.GetComponent<Animator>();
        swipeMod = MainPanel.GetComponent<swipeModMainPanel>();

    }

    public void SetEnabled(bool enabled)
    {
        if (enabled)
		{
            EnablePanel();
		}
        else {
            DisablePanel();
        }
    }

    void EnablePanel()
    {
        // Names passed to Play must match the Animator's states exactly, including case, as
        // "UpPanel" and "downPanel" differ.
        panelAnimator.Play("UpPanel");
        swipeMod.StartCorOffRotCam();
        ButtonOff.SetActive(true);
        ButtonOn.SetActive(false);

        OrbitCameraPanel.SetHasPanel(true);
    }

    void DisablePanel()
    {

        panelAnimator.Play("downPanel");
        ButtonOn.SetActive(true);
        swipeMod.ExitCorOffRotCam();
        ButtonOff.SetActive(false);
        OrbitCameraPanel.SetHasPanel(false);
    }
}
