/*
 * Hides its own GameObject at Start when running on Android.
 */
using UnityEngine;

public class DisableButtons : MonoBehaviour
{
    private void Start()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            base.gameObject.SetActive(false);
        }
    }
}
