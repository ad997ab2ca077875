using UnityEngine;

public class WheelHelper
{
    public enum CarWheels { FL, FR, BL, BR }
    private static string[] WheelName = new string[] {"FL", "FR", "BL", "BR"};
    private static GameObject[] Wheels = new GameObject[4];

    //since all wheels are same, we can just find this ones every frame
    public static GameObject[] CachedWheels = null;

    /// <summary>
    /// Looks wheels up by name in the scene unless CachedWheels is set. Slots come back null when
    /// no object with that name exists, and the same static array is refilled on each call.
    /// </summary>
    public static GameObject[] FindWheels()
    {
        if (CachedWheels != null)
            return CachedWheels;

        for (int i = 0; i < 4; i++)
        {
            Wheels[i] = GameObject.Find(WheelName[i]);
        }

        return Wheels;
    }

}
