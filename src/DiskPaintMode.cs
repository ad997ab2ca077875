/// <summary>
/// Paint mode of a rim part; its name is sent to the server as it is.
/// </summary>
public enum DiskPaintMode
{
    Unknown,
    Chrome,
    Glossy,
    Matte
}
