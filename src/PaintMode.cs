/// <summary>
/// Paint mode of the car body; saved as its number in saveColorMode.
/// </summary>
public enum PaintMode
{
    None,
    Matte,
    Glossy,
    Chrome,
    Metal,
    ChromeMatte,
    Chameleon,
    Carbon
}
