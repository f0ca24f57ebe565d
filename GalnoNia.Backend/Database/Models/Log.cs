/*
 * Describes one usage log entry, with ids of the app, docs, ad or additional app involved.
 */
namespace GalnoNia.Backend.Database.Models;

public class Log
{
    public int LogTypeId { get; set; }
    public int AppId { get; set; }
    public int DocsId { get; set; }
    public int AdvertisingId { get; set; }
    public int AdditionalAppId { get; set; }
    public string UserHash { get; set; }
    public string AppVersion { get; set; }
    public string OtherData { get; set; }

    /// <summary>
    /// Maps the enum to the stored integer by ordinal, so Licensing is 1; an unknown id casts to an
    /// unnamed enum value without error.
    /// </summary>
    public LogType LogType
    {
        get => (LogType)LogTypeId;
        set => LogTypeId = (int)value;
    }
};


public enum LogType
{
    AppStart,
    Licensing,
    Docs,
    Advertising,
    AdditionalApp,
    UserReg,
    UserEnter,
    UserChangeUsername,
    UserChangeLogin,
    UserChangePassword,
};
