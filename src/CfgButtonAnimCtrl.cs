/*
 * Shows a first-runs hint (a button animation, a circle and a two-finger rotate prompt on the
 * Canvas) until the "RunCount" preference reaches 4. The hint is hidden while enableAdScript
 * reports configuration. OnEnable counts each enable in PlayerPrefs, and Update checks the state
 * every frame.
 */
using UnityEngine;
using UnityEngine.XR.iOS;

public class CfgButtonAnimCtrl : MonoBehaviour
{
    public GameObject circle;
    public EnableAd enableAdScript;
    public GameObject twoFingers;

    bool wasShow = true;

    private void OnEnable()
    {
        int timesAppRun = 1;
        wasShow = true;
        if (PlayerPrefs.HasKey("RunCount"))
        {
            timesAppRun = PlayerPrefs.GetInt("RunCount");
            // Example: a stored 3 shows the prompt and stores 4, and the next enable sees 4 and
            // turns the animation off. Update reads the stored count, which is already
            // incremented.
            if (timesAppRun >= 4)
            {
                GetComponent<Animator>().SetBool("Disable", true);
                circle.SetActive(false);
            }
            else
            {
                twoFingers = Instantiate(enableAdScript.TwoFingersRotate, GameObject.Find("Canvas").transform);
            }
            timesAppRun += 1;
            PlayerPrefs.SetInt("RunCount", timesAppRun);
        }
        else
        {
            PlayerPrefs.SetInt("RunCount", 1);
            twoFingers = Instantiate(enableAdScript.TwoFingersRotate, GameObject.Find("Canvas").transform);
        }
    }

    private void OnDisable()
    {
        if (twoFingers != null)
        {
            Destroy(twoFingers.gameObject);
        }
    }

    void Update()
    {
        if (enableAdScript.isConfigurate)
        {
            GetComponent<Animator>().SetBool("Disable", true);
            circle.SetActive(false);
            if (twoFingers != null)
            {
                Destroy(twoFingers.gameObject);
            }
            wasShow = false;
        }
        else
        {
            int timesAppRun = PlayerPrefs.GetInt("RunCount");
            if (timesAppRun < 4)
            {
                // wasShow stops a new prompt being created every frame; only the configuration
                // branch clears it.
                if (wasShow == false)
                {
                    twoFingers = Instantiate(enableAdScript.TwoFingersRotate, GameObject.Find("Canvas").transform);
                    wasShow = true;
                }
                GetComponent<Animator>().SetBool("Disable", false);
                circle.SetActive(true);
            }
        }
    }
}
