/// <summary>
/// Paint mode of the car body. The steps of CarPainter's mode buttons are cast to it in NameMod's
/// order, and the number is saved in saveColorMode; None is the value before any mode is set.
/// </summary>
public enum PaintMode
{
    Glossy,
    Matte,
    Metal,
    Chameleon,
    Chrome,
    ChromeMatte,
    Carbon,
    None
}
