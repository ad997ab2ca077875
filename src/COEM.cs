/// <summary>
/// Which catalogue a panel shows: the custom parts for every body (the default, so GetKuzov gives
/// 0) or the current body's stock (OEM) parts; the number is sent as the oem flag.
/// </summary>
public enum COEM
{
    Custom,
    OEM
}
