/*
 * Names the kinds of download status update, from validation to speed and diff.
 */
namespace GalnoNia.Backend.Services.Models;

public enum DownloadUpdateType
{
    None,
    Validating,
    Progress,
    Speed,
    Diff
};
