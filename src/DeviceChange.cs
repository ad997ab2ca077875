using UnityEngine;

/// <summary>
/// Scene object RootContainer keeps a reference to.
/// </summary>
public class DeviceChange : MonoBehaviour
{
}
