/// <summary>
/// Language codes; the name is the translation table's file name and the number is saved in
/// SavedLanguage.
/// </summary>
public enum Language
{
    EU,
    RU,
    DE,
    ES,
    AR,
    IT,
    JP,
    KR,
    MY,
    NL,
    PT,
    TR,
    GR,
    CN,
    FR,
    IN
}
