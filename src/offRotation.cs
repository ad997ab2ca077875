/*
 * Blocks OrbitCamera mouse turning when OnTriggerEnter runs, then sets MouseSensivity back to 2 on
 * every frame once a second has passed.
 */
using UnityEngine;

public class offRotation : MonoBehaviour
{
    public OrbitCamera OrbitCamera;

    private float elapsed;

    private void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed >= 1f)
        {
            OrbitCamera.MouseSensivity = 2f;
        }
    }

    public void OnTriggerEnter()
    {
        OrbitCamera.MouseSensivity = 0f;
        elapsed = 0f;
    }
}
