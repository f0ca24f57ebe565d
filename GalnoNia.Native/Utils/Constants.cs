/*
 * Shared names for update, hash, license and credential files, the settings folder, fixed install
 * directories per platform, and the API base address.
 */
namespace GalnoNia.Native.Utils;

public static class Constants
{
  public const string SOFTHUB_TEMP_UPDATE_FOLDER = "temp_softhub_update";
  public const string UPDATER_FOLDER_NAME = "updater__";
  public const string UPDATER_FILE_NAME = "SoftHub.Updater";

  public const string COMPUTED_HASH_FILENAME = "computed_hash.json";
  public const string TMP_COMPUTED_HASH_FILENAME = "tmp_computed_hash.json";

  /// <summary>
  /// Read once, at type initialisation, from the GALNONIA_API_URL environment variable; the
  /// built-in address applies only when the variable is unset.
  /// </summary>
  public static readonly string API_URL = Environment.GetEnvironmentVariable("GALNONIA_API_URL") ?? "https://api.example/api";

  public const string LICENSE_HASH_EXTENSION = ".hlk";

  public const string USER_CRED_FILENAME = "user_cred.huc";

  public const string SOFTHUB_SETTINGS_FOLDER = "SoftHubSettings";

  /// <summary>
  /// Fixed install directories for a Linux package, a snap install and a macOS app bundle.
  /// </summary>
  public const string SOFTHUB_CURRDIR_LINUX = "/usr/share/softhub";
  public const string SOFTHUB_CURRDIR_LINUX_SNAP = "/snap/softhub/current/usr/share/softhub";
  public const string SOFTHUB_CURRDIR_OSX = "/Applications/SoftHub.app/Contents/MacOS";
}
