/*
 * At Start, lowers zoom sensitivity on both scene cameras and turns off their antialiasing
 * effects; all four references must be assigned or Start throws.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class PlatformAdditionPreferences : MonoBehaviour
{
    public Rotation FirstSceneCamRotation;

    public Antialiasing FirstSceneCamAntialiasing;

    public OrbitCamera SecondSceneCamOrbitCamera;

    public Antialiasing SecondSceneCamAntialiasing;

    private void Start()
    {
        FirstSceneCamRotation.zoomSens = 0.3f;
        FirstSceneCamAntialiasing.enabled = false;
        SecondSceneCamOrbitCamera.perspectiveZoomSpeed = 0.25f;
        SecondSceneCamAntialiasing.enabled = false;
    }
}
