/*
 * Returns wheels from WheelHelper and clears its static cache after each frame's updates.
 */
using UnityEngine;

public class DisksObject : MonoBehaviour {

    public GameObject[] Wheels
    {
        get { return WheelHelper.FindWheels();}
    }

    void LateUpdate()
    {
        WheelHelper.CachedWheels = null;
    }

}
