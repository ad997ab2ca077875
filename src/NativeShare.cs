/*
 * Ties two UI groups to the panels' visibility each frame, toggles a video mode that hides the
 * interface, and shares a screenshot. Update fades the AR button and UiOff opposite to the garage
 * panel and locks them while the options or garage panel shows. Share starts a coroutine that
 * hides the UI and freezes camera control, captures the screen and waits. Outside the editor it
 * then sends the image through an Android share chooser, and at the end it restores everything it
 * changed.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.XR.iOS;

public class NativeShare : MonoBehaviour
{

    public string subject, ShareMessage, url;
    public string ScreenshotName = "screenshot.png";

    bool isProcessing = false;


    public Texture2D logo;
    public CanvasGroup mainPanel;
    public GameObject ScreenShotLogo;
    public OrbitCamera orbCamera;



    public CanvasGroup Garage, OptionsPanel, alphaProbe;
    public UnityEngine.XR.iOS.EnableAd scriptArEnable;

    public GameObject UiOff, UiOn, ArBtn;
    /// <summary>
    /// Runs every frame, so alpha and interactable values set elsewhere on ArBtn and UiOff are
    /// overwritten on the next frame.
    /// </summary>
    private void Update()
    {
        if (OptionsPanel.alpha > 0)
        {
            ArBtn.GetComponent<CanvasGroup>().interactable = false;
            UiOff.GetComponent<CanvasGroup>().interactable = false;

        }
        else
        {
            ArBtn.GetComponent<CanvasGroup>().interactable = true;
            UiOff.GetComponent<CanvasGroup>().interactable = true;

        }

        if (Garage.alpha > 0)
        {
            // With Garage alpha 0.25 the two buttons get alpha 0.75, and they stay unclickable
            // until Garage is fully hidden.
            ArBtn.GetComponent<CanvasGroup>().alpha = (1 - Garage.GetComponent<CanvasGroup>().alpha);
            UiOff.GetComponent<CanvasGroup>().alpha = (1 - Garage.GetComponent<CanvasGroup>().alpha);

            ArBtn.GetComponent<CanvasGroup>().interactable = false;
            UiOff.GetComponent<CanvasGroup>().interactable = false;

        }
        else
        {
            ArBtn.GetComponent<CanvasGroup>().alpha = (1 - Garage.GetComponent<CanvasGroup>().alpha);
            UiOff.GetComponent<CanvasGroup>().alpha = (1 - Garage.GetComponent<CanvasGroup>().alpha);

            // The options panel's lock above still holds.
            ArBtn.GetComponent<CanvasGroup>().interactable = OptionsPanel.alpha <= 0;
            UiOff.GetComponent<CanvasGroup>().interactable = OptionsPanel.alpha <= 0;
        }
    }
    #region Screenshot
    /// <summary>
    /// Encodes the texture as PNG and writes it to fileName, replacing any existing file.
    /// </summary>
    public void SaveTextureToFile(Texture2D texture, string fileName)
    {
        byte[] bytes = texture.EncodeToPNG();
        FileStream file = File.Open(fileName, FileMode.Create);
        BinaryWriter binary = new BinaryWriter(file);
        binary.Write(bytes);
        file.Close();
    }


    public bool isVideo;
    /// <summary>
    /// Toggles: the first call hides the main panel and AR button and shows UiOn, and the next call
    /// restores them.
    /// </summary>
    public void VideoModeOn()
    {
        if (isVideo == false)
        {
            isVideo = true;
            mainPanel.alpha = 0;
            ArBtn.GetComponent<CanvasGroup>().alpha = 0;
            ArBtn.GetComponent<CanvasGroup>().interactable = false;
            ArBtn.SetActive(false);
            UiOff.gameObject.SetActive(false);
            UiOn.gameObject.SetActive(true);
            mainPanel.interactable = false;
        }
        else
        {
            isVideo = false;
            mainPanel.alpha = 1;
            ArBtn.GetComponent<CanvasGroup>().alpha = 1;
            ArBtn.GetComponent<CanvasGroup>().interactable = true;
            ArBtn.SetActive(true);
            UiOff.gameObject.SetActive(true);
            UiOn.gameObject.SetActive(false);
            mainPanel.interactable = true;
        }
    }
    public void Share()
    {
        // The coroutine sets isProcessing before its first yield, and StartCoroutine runs it up to
        // that point at once, so a second tap during the wait is ignored.
        if (!isProcessing)
            StartCoroutine(ShareScreenshot());
    }

    public IEnumerator ShareScreenshot()
    {
        // The capture below is requested by bare file name while the intent points at this full
        // path, so both must name the same file on the device.
        string screenShotPath = Application.persistentDataPath + "/" + ScreenshotName;

        if (Camera.main.gameObject.transform.parent.gameObject.GetComponent<Rotation>())
        {
            Camera.main.gameObject.transform.parent.gameObject.GetComponent<Rotation>().enabled = false;
        }
        orbCamera.disable = true;

        mainPanel.alpha = 0;
            ScreenShotLogo.SetActive(true);
        mainPanel.interactable = false;
        ArBtn.SetActive(false);
        UiOff.gameObject.SetActive(false);
        isProcessing = true;
        ScreenCapture.CaptureScreenshot(ScreenshotName);

        // The UI stays hidden for these three seconds, and the file is only referenced after them.
        yield return new WaitForSeconds(3);
        if (!Application.isEditor)
        {
            //Create intent for action send
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            //create image URI to add it to the intent
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            // The file URI hands the receiving app the screenshot path directly, typed as
            // image/png, with ShareMessage as the accompanying text.
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + screenShotPath);

            //put image and string extra
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("setType", "image/png");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), ShareMessage);

            //get unity activity
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

            //start activity
            AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Select social network");
            currentActivity.Call("startActivity", chooser);
        }
        // Restoration happens right after the chooser is started, not after the user finishes
        // sharing; it undoes each change made before the wait.
        isProcessing = false;
        mainPanel.alpha = 1;
        ScreenShotLogo.SetActive(false);
        ArBtn.SetActive(true);
        UiOff.gameObject.SetActive(true);
        mainPanel.interactable = true;
        if (Camera.main.gameObject.transform.parent.gameObject.GetComponent<Rotation>())
        {
            Camera.main.gameObject.transform.parent.gameObject.GetComponent<Rotation>().enabled = true;
        }
        orbCamera.disable = false;
    }

    #endregion
}
