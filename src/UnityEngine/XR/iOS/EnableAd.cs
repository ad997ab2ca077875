/*
 * Switches the scene between the normal 3D configurator view and an AR placement mode, and inside
 * the normal view toggles the configuration UI. TurnOnAD and TurnOnCgf only start coroutines:
 * TurnOnAdCoroutine flips isEnabled and TurnOnCfgCoroutine flips isConfigurate. Each coroutine
 * does all of its work in one frame before a single yield. Both write isConfigurate, so entering
 * or leaving AR also sets the configuration state. isPlacedCar decides whether the size slider's
 * container may appear, and secondSceneBtnWasHidden carries across the AR round trip which of the
 * two second-scene buttons to restore. Each toggle looks up the objects tagged "plane" again and
 * switches their mesh renderers.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.XR.iOS{
public class EnableAd : MonoBehaviour
{
    private Transform camTargetParent;
    private Quaternion camTargetRotate;
    public bool isEnabled;
    public bool isConfigurate;

    public CarContainer carContainer;

    public GameObject ArButton;
    public Rotation rotCamera;
    public GameObject scene;
    public GameObject AdCamera;
    public GameObject mainCamera;
    public UnityARHitTestExample arScriptOnObject;
    public GameObject ArCameraManager;
    public GameObject GeneratePlane;
    public GameObject TouchInput;
    public GameObject MainUI;
    public GameObject ConfigurateButton;
    public GameObject SetupPlaneImage;
    public GameObject AllButtonsLayer;
    public GameObject PlaneGenerator;
    public GameObject FingerTapIcon;
    public GameObject SecondSceneBtn;
    public GameObject SecondSceneBtn2;
    public GameObject UiOffBtn;
    public GameObject BackArImage;
    public GameObject TwoFingersRotate;
    public bool isPlacedCar = false;
    public GameObject CarParent;
    public GameObject Disks;
    public GameObject Interior;
    public Slider SliderArSize;
    public List<GameObject> planes;
    private bool secondSceneBtnWasHidden;

    public void Start()
    {
        // The configure button starts hidden, and leaving AR hides it again.
        ConfigurateButton.SetActive(false);
    }

    public void TurnOnAD()
    {
        StartCoroutine(TurnOnAdCoroutine());
    }

    public void TurnOnCgf()
    {
        StartCoroutine(TurnOnCfgCoroutine());
    }

    /// <summary>
    /// Each call flips isConfigurate; the first branch shows the configuration UI and the second
    /// hides it.
    /// </summary>
    public IEnumerator TurnOnCfgCoroutine()
    {
        if (isConfigurate == false)
        {
            isConfigurate = true;
            // Changes alpha and interactable but not blocksRaycasts, so the UI is hidden by
            // transparency rather than deactivated.
            MainUI.GetComponent<CanvasGroup>().alpha = 1;
            MainUI.GetComponent<CanvasGroup>().interactable = true;

            // Toggles the slider's parent object so that the whole slider container appears or
            // disappears together.
            SliderArSize.gameObject.transform.parent.gameObject.SetActive(false);
            AllButtonsLayer.SetActive(true);
            UiOffBtn.SetActive(true);
            // GameObject.FindGameObjectsWithTag returns only active objects, so planes that are
            // inactive at this moment keep their renderer state.
            foreach (var plane in GameObject.FindGameObjectsWithTag("plane"))
            {
                var meshRenderers = plane.GetComponentsInChildren<MeshRenderer>();
                foreach (var meshRenderer in meshRenderers)
                {
                    meshRenderer.enabled = false;
                }
            }
        }
        else
        {
            isConfigurate = false;
            MainUI.GetComponent<CanvasGroup>().alpha = 0;
            MainUI.GetComponent<CanvasGroup>().interactable = false;
            // The size slider returns only once a car has been placed.
            if (isPlacedCar)
            {
                SliderArSize.gameObject.transform.parent.gameObject.SetActive(true);
            }
            AllButtonsLayer.SetActive(false);
            UiOffBtn.SetActive(false);
            foreach (var plane in GameObject.FindGameObjectsWithTag("plane"))
            {
                var meshRenderers = plane.GetComponentsInChildren<MeshRenderer>();
                foreach (var meshRenderer in meshRenderers)
                {
                    meshRenderer.enabled = true;
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// The first branch enters AR mode and the second leaves it, undoing the changes and resetting
    /// placement state.
    /// </summary>
    public IEnumerator TurnOnAdCoroutine()
    {
        if (isEnabled == false)
        {
            isEnabled = true;
            // Placement by crosshair is switched off on the way in and again on the way out.
            arScriptOnObject.setupByCrosshair = false;
            arScriptOnObject.enabled = true;

            if (isPlacedCar)
            {
                SliderArSize.gameObject.transform.parent.gameObject.SetActive(true);
            }
            // The AR size slider restarts at 1 on each entry.
            SliderArSize.value = 1;


            scene.SetActive(false);
            TouchInput.SetActive(false);
            AllButtonsLayer.SetActive(false);
            // Records whether SecondSceneBtn was showing before both buttons are hidden, so the
            // exit branch can restore the right one.
            if (SecondSceneBtn.activeSelf)
            {
                secondSceneBtnWasHidden = false;
            }
            else
            {
                secondSceneBtnWasHidden = true;
            }
            SecondSceneBtn.SetActive(false);
            SecondSceneBtn2.SetActive(false);
            // Swaps cameras: the orbit rotation and main camera go off and AdCamera comes on.
            rotCamera.enabled = false;
            mainCamera.SetActive(false);

            AdCamera.SetActive(true);

            // Entering AR also ends configuration mode and hides the main UI.
            isConfigurate = false;
            MainUI.GetComponent<CanvasGroup>().alpha = 0;
            MainUI.GetComponent<CanvasGroup>().interactable = false;
            // The car, disks and interior stay hidden until placement in AR.
            CarParent.SetActive(false);
            Disks.SetActive(false);
            Interior.SetActive(false);
            UiOffBtn.SetActive(false);
            BackArImage.SetActive(true);

            // Plane meshes are made visible in AR, the opposite of what configuration mode does.
            foreach (var plane in GameObject.FindGameObjectsWithTag("plane"))
            {
                var meshRenderers = plane.GetComponentsInChildren<MeshRenderer>();
                foreach (var meshRenderer in meshRenderers)
                {
                    meshRenderer.enabled = true;
                }
            }
        }
        else
        {
            isEnabled = false;
            arScriptOnObject.setupByCrosshair = false;
            SliderArSize.gameObject.transform.parent.gameObject.SetActive(false);
            SetupPlaneImage.SetActive(false);
            FingerTapIcon.SetActive(false);


            scene.SetActive(true);
            TouchInput.SetActive(true);
            AllButtonsLayer.SetActive(true);
            // Exactly one second-scene button comes back: SecondSceneBtn if it was visible on
            // entry, otherwise SecondSceneBtn2.
            if (!secondSceneBtnWasHidden)
            {
                SecondSceneBtn.SetActive(true);
            }
            else
            {
                SecondSceneBtn2.SetActive(true);
            }
            arScriptOnObject.enabled = false;
            rotCamera.enabled = true;
            mainCamera.SetActive(true);

            AdCamera.SetActive(false);
            // Resets this object's transform to the origin, no rotation and unit scale.
            transform.position = Vector3.zero;
            transform.rotation = Quaternion.Euler(0, 0, 0);
            transform.localScale = Vector3.one;
            // Leaving AR puts the view into configuration mode, matching the MainUI shown at alpha
            // 1 below.
            isConfigurate = true;
            // Clearing this keeps the size slider hidden on the next AR entry until a car is
            // placed again.
            isPlacedCar = false;
            MainUI.SetActive(true);
            ConfigurateButton.SetActive(false);
            MainUI.GetComponent<CanvasGroup>().alpha = 1;
            MainUI.GetComponent<CanvasGroup>().interactable = true;
            CarParent.SetActive(true);
            Disks.SetActive(true);
            Interior.SetActive(true);
            UiOffBtn.SetActive(true);
            BackArImage.SetActive(false);
        }
        yield return null;
    }
}
}
