using UnityEngine;

public class offRotation : MonoBehaviour
{
    public OrbitCamera OrbitCamera;

    private float t;

    private void Update()
    {
        t += Time.deltaTime;
        if (t >= 1f)
        {
            OrbitCamera.MouseSensivity = 2f;
        }
    }

    public void OnTriggerEnter()
    {
        OrbitCamera.MouseSensivity = 0f;
        t = 0f;
    }
}
