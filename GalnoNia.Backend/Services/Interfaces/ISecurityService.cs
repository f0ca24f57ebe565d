/*
 * Declares identity services. They supply the identifier and version strings that the database
 * service adds to requests, and hold the current user. They also store login credentials and
 * per-product license hashes keyed by access type.
 */
using GalnoNia.Backend.Database.Models;

namespace GalnoNia.Backend.Services.Interfaces;

public interface ISecurityService
{
    User? CurrentUser { get; }
    Task InitTaskAsync();

    string GetIdentifier();
    string GetPcUserName();
    string GetSoftHubVersion();

    [Obsolete("Provided by SoftHub.Api")]
    Task<string> GetCityTaskAsync();

    [Obsolete("Provided by SoftHub.Api")]
    Task<string> GetCountryTaskAsync();

    void SetCurrentUser(User user);
    void SaveUserCredential(string login, string token);
    (string? login, string? token) LoadUserCredential();
    void RemoveUserCredential();

    Task<string?> LoadAppLicenseHashAsyncTask(Product app, AccessType accessType);
    void SaveAppLicenseHash(Product app, AccessType accessType, string hash);
}
