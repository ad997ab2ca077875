/*
 * Serializable wheel record whose accessors return the Android bundle name and udate pair on
 * Android and the other pair on every other platform. isValid is true when the bundle name picked
 * for this platform is non-empty.
 */
using System;
using UnityEngine;

[Serializable]
public class OemWheelStruct
{
    public int OEM_wheel_id;

    public int OEM_wheel_minD;

    public int OEM_wheel_maxD;

    public string bundleOEM;

    public ulong udateOEM;

    public string bundleOEMAndr;

    public ulong udateOEMAndr;

    public brandlogo brandlogo = new brandlogo();

    public bool isValid()
    {
        return !string.IsNullOrEmpty(GetOEMWheelBundle());
    }

    public string GetOEMWheelBundle()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return bundleOEM;
        }

        return bundleOEMAndr;
    }

    public ulong GetOEMWheelUdate()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return udateOEM;
        }

        return udateOEMAndr;
    }
}
