/// <summary>
/// Central list of PlayerPrefs key strings, so readers and writers agree on the spelling. The
/// string value is what gets stored, so renaming a constant is harmless, but changing its text
/// orphans saved data.
/// </summary>
public class PlayerPrefsKeys
{
    public const string AccessToken = "AccessToken";

    public const string SavedLanguage = "SavedLanguage";

    /// <summary>
    /// The stored key is "Current", not the constant's name.
    /// </summary>
    public const string CurrentKuzov = "Current";

    public const string ViletAll = "saveViletAll";

    public const string ViletBack = "saveViletBack";

    public const string ViletFront = "saveViletFront";

    public const string Razval = "saveRazval";

    public const string FloatKeyDisk = "floatKeyDisk";

    public const string CarSaveJson = "carSaveJson";

    /// <summary>
    /// CarSaveJson and SaveCarJson are distinct keys. QUARERALoadCarScene writes the literal
    /// "saveCarJson", which matches SaveCarJson.
    /// </summary>
    public const string SaveCarJson = "saveCarJson";

    public const string CurrentCarId = "CurrentCarId";

    public const string LoadWheel = "loadWheel";

    /// <summary>
    /// QUARERALoadCarScene writes this same key as a literal string.
    /// </summary>
    public const string SaveDiskJson = "saveDiskJson";

    public const string DiskPaint = "savedDiskPaint";

    public const string SavePosadka = "savePosadka";

    public const string IntKeyDisk = "intKeyDisk";

    public const string LoadTuning = "loadTuning";

    public const string ModelId = "ModelId";

    public const string ViletModifyMode = "ViletModifyMode";

    public const string SaveColorRGBA = "saveColorRGBA";

    public const string SaveColorMode = "saveColorMode";

    public const string isRelease = "isRelease";

    public const string Brakes = "Brakes";

    public const string BrakesColor = "BrakesColor";

    public const string Posadka = "Posadka";

    public const string NeedToLoadDisksId = "NeedToLoadDisksId";

    public const string NeedToLoadTuningId = "NeedToLoadTuningId";

    public const string NeedToLoadBrakesId = "NeedToLoadBrakesId";

    public const string NeedToLoadCarId = "NeedToLoadCarId";

    public const string NeedToOpenAr = "NeedToOpenAr";
}
