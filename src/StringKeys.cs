/// <summary>
/// Holds fixed string keys, each beginning with "#_", grouped by name prefix into general, Account,
/// Garage and Purchaser sets. The fields are static readonly rather than const, so callers read
/// each value from this class at run time and do not have it copied into their own assemblies at
/// compile time. Editing a key's text therefore changes it for every caller without recompiling
/// them. The keys are meant to be passed around by reference to these fields rather than retyped as
/// literals.
/// </summary>
public class StringKeys
{
    public static readonly string Error = "#_Error";
    public static readonly string Success = "#_Success";
    public static readonly string Continue = "#_Continue";
    public static readonly string Cancel = "#_Cancel";

    public static readonly string Account_UncorrectEmail = "#_Uncorrect_email";
    public static readonly string Account_PasswordTooShort = "#_Password_too_short";
    public static readonly string Account_RegistrationError = "#_Registration_error";
    public static readonly string Account_RequestConfirmationOfRegistration = "#_Request_confirmation_of_registration";
    public static readonly string Account_EmailOrPasswordAreIncorrect = "#_Email_or_password_are_incorrect";
    public static readonly string Account_AuthorizationError = "#_Authorization_error";
    public static readonly string Account_Recovery_CodeWasSended = "#_Code_was_sended";
    public static readonly string Account_Recovery_NewPasswordWasSended = "#_New_password_was_sended";

    public static readonly string Garage_NeedAuth = "#_Need_auth";
    public static readonly string Garage_ReplaseQuestion = "#_Replase_Question";

    public static readonly string Purchaser_SkipAdsQuestion = "#_Buy_Skip_Ads_Question";
    public static readonly string Purchaser_NoAdsBougth = "#_Slot_NoAdsBought";
    public static readonly string Purchaser_BuySaveSlotQuestion = "#_Buy_Save_Slot_Question";
    public static readonly string Purchaser_SlotBougth = "#_Slot_Bought";
    public static readonly string Purchaser_PurchaseFailed = "#_Purchase_Failed";
}
