namespace GalnoNia.Backend.DataHolders;

/// <summary>
/// Server method paths; each is appended to Constants.API_URL.
/// </summary>
public static class DatabaseMethods
{
    /// <summary>
    /// Used by CheckConnectionRequest, which adds the prepared request data to this path as a query
    /// string.
    /// </summary>
    public const string HelpersCheckInternetConnection = "/helpers/checkInternetConnection";

    public const string UserTryEnter = "/user/tryEnter";
    public const string UserTryRegister = "/user/tryRegister";
    public const string UserVerifyEmail = "/user/verifyEmail";
    public const string UserTryResetPassword = "/user/tryResetPassword";
    public const string UserTryChangeLogin = "/user/tryChangeLogin";
    public const string UserTryChangePassword = "/user/tryChangePassword";
    public const string UserTryChangeUsername = "/user/tryChangeUsername";
    public const string UserTrySetImage = "/user/trySetImage";
    public const string UserTryGetImage = "/user/tryGetImage";
    public const string UserGetData = "/user/getData";

    public const string LogUpdate = "/log/update";

    /// <summary>
    /// Each getAll path returns a whole table, read through ServerList.ReadAllTaskAsync and kept by
    /// its service.
    /// </summary>
    public const string AppGetAll = "/app/getAll";
    public const string SupportedAppOsGetAll = "/supportedAppOs/getAll";
    public const string DocumentationGetAll = "/documentation/getAll";
    public const string ProgrammingLanguageGetAll = "/programmingLanguage/getAll";
    public const string AdditionalAppGetAll = "/additionalApp/getAll";
    public const string AdditionalTranslationGetAll = "/additionalTranslation/getAll";
    public const string AdvertisingGetAll = "/advertising/getAll";
    public const string AccessTypeGetAll = "/accessType/getAll";

    /// <summary>
    /// getAccessTypes sends only appId and tryActivate sends appId with the key; all the others
    /// also carry accessTypeId and the stored licence hash.
    /// </summary>
    public const string AppLicenseGetAccessTypes = "/appLicense/getAccessTypes";
    public const string AppLicenseIsActivated = "/appLicense/isActivated";
    public const string AppLicenseIsParent = "/appLicense/isParent";
    public const string AppLicenseGetTeachingClass = "/appLicense/getTeachingClass";
    public const string AppLicenseGetChildLicenses = "/appLicense/getChildLicenses";
    public const string AppLicenseChangeCurrentGroup = "/appLicense/changeCurrentGroup";
    public const string AppLicenseChangeAccessKey = "/appLicense/changeAccessKey";
    public const string AppLicenseTryActivate = "/appLicense/tryActivate";
    public const string AppLicenseTryResetChildKey = "/appLicense/tryResetChildKey";
    public const string AppLicenseTryEnterParent = "/appLicense/tryEnterParent";
}
