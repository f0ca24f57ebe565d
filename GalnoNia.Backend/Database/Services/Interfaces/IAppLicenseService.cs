/*
 * Declares licensing operations for a product under a given access type. They cover activation and
 * parent checks, reading the teaching class and child licenses, changing group or key, and
 * attempts to activate, enter as parent or reset a child key.
 */
using GalnoNia.Backend.Database.Models;

namespace GalnoNia.Backend.Database.Services.Interfaces;

public interface IAppLicenseService
{
    Task<IList<AccessType>> GetAccessType(Product app);
    Task<IsAppActivatedResult> IsAppActivated(Product app, AccessType accessType);
    Task<bool> IsParentLicense(Product app, AccessType accessType);
    /// <summary>
    /// When the caller omits accessKey, these key-taking methods pass "-1".
    /// </summary>
    Task<TeachingClass> GetTeachingClass(Product app, AccessType accessType, string accessKey = "-1");

    Task<IList<ChildLicense>> GetChildLicenses(Product app, AccessType accessType, string accessKey = "-1");

    Task ChangeCurrentGroup(Product app, AccessType accessType, int group, string accessKey = "-1");

    Task ChangeAccessKey(Product app, AccessType accessType, string newKey);

    Task<bool> TryActivateApp(Product app, string key);
    Task<bool> TryResetChildKey(Product app, AccessType accessType, ChildLicense license);
    Task<bool> TryEnterParent(Product app, AccessType accessType, string key);
}
