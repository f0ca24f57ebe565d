/*
 * Holds the signed-in user and provides the machine, version and location facts used around it. It
 * also stores login credentials and per-product license hashes as encrypted files in an
 * application-data folder. Every change of the current user is published through the event
 * aggregator. The user's login is part of each license file name, so license lookups depend on
 * SetCurrentUser having been called for that user. Location lookups use the IP data service and
 * fall back to fixed or system values when it fails.
 */
using System.Globalization;
using System.Reflection;
using System.Xml.Serialization;
using Hypocrite.Core.Container;
using Hypocrite.Core.Logging.Interfaces;
using IpData;
using Prism.Events;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Extensions;
using GalnoNia.Backend.Services.Events;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Backend.Utils;
using GalnoNia.Native.Interfaces;
using GalnoNia.Native.Utils;

namespace GalnoNia.Backend.Services;

public class SecurityService : ISecurityService
{
    /// <summary>
    /// Shared folder for the credential file and every .hlk license file.
    /// </summary>
    private static readonly string _credFilesLocation = Path.Combine(PlatformUtils.GetApplicationDataFolder(), "SoftHubSettings");

    [Injection]
    private IManagementService ManagementService { get; set; }
    [Injection]
    private ILoggingService LoggingService { get; set; }
    [Injection]
    private IEventAggregator EventAggregator { get; set; }
    [Injection]
    private IAccessTypeService AccessTypeService { get; set; }

    private User? _currentUser;

    public User? CurrentUser => _currentUser;
    
    public async Task InitTaskAsync()
    {
        await ManagementService.InitTaskAsync();
    }

    /// <summary>
    /// Returns the city from an IP lookup, or "Unknown" when the city is blank or the lookup
    /// throws; errors are logged, not rethrown.
    /// </summary>
    public async Task<string> GetCityTaskAsync()
    {
        try
        {
            var client = new IpDataClient(Cryptography.IpKey);
            var response = await client.Lookup();

            if (string.IsNullOrWhiteSpace(response.City))
            {
                LoggingService.Warn("Problem while getting city info: ");
                return "Unknown";
            }
            
            return response.City;
        }
        catch (Exception e)
        {
            LoggingService.Error("Error while getting city info: ", e);
            return "Unknown";
        }
    }

    /// <summary>
    /// A failure falls back to the system's current region name; a successful lookup returns
    /// CountryName as is, without the blank check the city lookup has.
    /// </summary>
    public async Task<string> GetCountryTaskAsync()
    {
        try
        {
            var client = new IpDataClient(Cryptography.IpKey);
            var response = await client.Lookup();

            return response.CountryName;
        }
        catch (Exception e)
        {
            LoggingService.Error("Error while getting country info (System.Globalization.RegionInfo is going to be used): ", e);
            return RegionInfo.CurrentRegion.DisplayName;
        }
    }

    public string GetIdentifier()
    {
        return ManagementService.GetIdentifier();
    }

    public string GetPcUserName()
    {
        return ManagementService.GetPcName();
    }

    public string GetSoftHubVersion()
    {
        return Assembly.GetEntryAssembly()!.GetName().Version!.ToString();
    }
    
    /// <summary>
    /// Returns (login, token) from the encrypted credential file. When the folder or file is
    /// missing, or either value is blank, it returns two empty strings and also clears and
    /// publishes the current user. On success the current user is left unchanged.
    /// </summary>
    public (string, string) LoadUserCredential()
    {
        if (!Directory.Exists(_credFilesLocation))
        {
            Directory.CreateDirectory(_credFilesLocation);
            SetCurrentUser(null);
            return (string.Empty, string.Empty);
        }
        
        if (!File.Exists(Path.Combine(_credFilesLocation, Constants.USER_CRED_FILENAME)))
        {
            SetCurrentUser(null);
            return (string.Empty, string.Empty);
        }
        
        var serializer = new CryptedBinSerializer<XmlCredHolderClass>();
        var result = serializer.Deserialize(Path.Combine(_credFilesLocation, Constants.USER_CRED_FILENAME));

        if (string.IsNullOrWhiteSpace(result.Login) || string.IsNullOrWhiteSpace(result.Token))
        {
            SetCurrentUser(null);
            return (string.Empty, string.Empty);
        }

        return (result.Login, result.Token);
    }
    
    public void SaveUserCredential(string login, string token)
    {
        // Deleting first leaves no earlier file behind, and it also creates the folder when
        // absent, so the folder exists before writing.
        RemoveUserCredential();

        var serializer = new CryptedBinSerializer<XmlCredHolderClass>();
        serializer.Serialize(Path.Combine(_credFilesLocation, Constants.USER_CRED_FILENAME), new XmlCredHolderClass
        {
            Login = login,
            Token = token
        });
    }
    
    /// <summary>
    /// Does nothing when the file is absent; a missing folder is created rather than treated as an
    /// error.
    /// </summary>
    public void RemoveUserCredential()
    {
        if (!Directory.Exists(_credFilesLocation))
        {
            Directory.CreateDirectory(_credFilesLocation);
            return;
        }
        
        if (!File.Exists(Path.Combine(_credFilesLocation, Constants.USER_CRED_FILENAME)))
            return;
        
        File.Delete(Path.Combine(_credFilesLocation, Constants.USER_CRED_FILENAME));
    }

    /// <summary>
    /// Publishes even when the value is null or unchanged, so subscribers see every logout.
    /// </summary>
    public void SetCurrentUser(User? user)
    {
        _currentUser = user;
        EventAggregator.GetEvent<CurrentUserChangedEvent>().Publish(_currentUser);
    }

    /// <summary>
    /// Builds a string of "Id_Hash" pairs joined by "-". For ACCESS_TYPE_NONE it gathers every
    /// other access type: software-activated ones add a fixed hash without any file, and the others
    /// add a pair only when their .hlk file exists. Example: types 3 and 5 with files holding "ab"
    /// and "cd" give "3_ab-5_cd". For a specific type it returns that single pair, or empty when
    /// its file is missing.
    /// </summary>
    public async Task<string> LoadAppLicenseHashAsyncTask(Product app, AccessType accessType)
    {
        // Without the folder there can be no license files, so it is created and an empty result
        // returned.
        if (!Directory.Exists(_credFilesLocation))
        {
            Directory.CreateDirectory(_credFilesLocation);
            return string.Empty;
        }

        var hashes = new List<(int Id, string Hash)>();
        
        if (accessType.Id == AppLicenseService.ACCESS_TYPE_NONE.Id)
        {
            var all = await AccessTypeService.ReadAccessTypesTaskAsync();

            foreach (var atype in all)
            {
                if (atype.Id == AppLicenseService.ACCESS_TYPE_NONE.Id)
                    continue;

                if (atype.ActivationType == ActivationType.Software)
                {
                    hashes.Add((atype.Id, "222"));
                    continue;
                }

                // The file name is the MD5 of login, product name and type id, matching what
                // SaveAppLicenseHash writes for the same user; with no current user the login part
                // is empty.
                var ahashFileName = CommonHelper.CreateMD5(CurrentUser?.Login + app.Name + atype.Id.ToString());
                
                if (File.Exists(Path.Combine(_credFilesLocation, ahashFileName + ".hlk")))
                {
                    var aserializer = new CryptedBinSerializer<XmlHashHolderClass>();
                    hashes.Add((atype.Id, aserializer.Deserialize(Path.Combine(_credFilesLocation, ahashFileName + ".hlk")).Hash));
                }
            }
        }
        else
        {
            if (accessType.ActivationType == ActivationType.Software)
            {
                return $"{accessType.Id}_222";
            }

            var hashFileName = CommonHelper.CreateMD5(CurrentUser?.Login + app.Name + accessType.Id.ToString());

            if (!File.Exists(Path.Combine(_credFilesLocation, hashFileName + ".hlk")))
                return string.Empty;
        
            var serializer = new CryptedBinSerializer<XmlHashHolderClass>();
            hashes.Add((accessType.Id, serializer.Deserialize(Path.Combine(_credFilesLocation, hashFileName + ".hlk")).Hash));
        }

        // Empty when no access type produced a hash, the same result as a missing file.
        if (hashes.Count <= 0)
        {
            return string.Empty;
        }

        return string.Join("-", hashes.Select(x => $"{x.Id}_{x.Hash}"));
    }

    /// <summary>
    /// Writes or overwrites the encrypted hash file for this user, product and access type, under
    /// the same name LoadAppLicenseHashAsyncTask looks up.
    /// </summary>
    public void SaveAppLicenseHash(Product app, AccessType accessType, string hash)
    {
        if (!Directory.Exists(_credFilesLocation))
        {
            Directory.CreateDirectory(_credFilesLocation);
        }

        var hashFileName = CommonHelper.CreateMD5(CurrentUser?.Login + app.Name + accessType.Id.ToString());

        var serializer = new CryptedBinSerializer<XmlHashHolderClass>();
        serializer.Serialize(Path.Combine(_credFilesLocation, hashFileName + ".hlk"), new XmlHashHolderClass
        {
            Hash = hash!
        });
    }

    /// <summary>
    /// XML shape of the encrypted credential file; the root and element names fix the stored
    /// format.
    /// </summary>
    [XmlRoot("CredHolderClass")]
    public class XmlCredHolderClass
    {
        [XmlElement]
        public string Login { get; set; }
        [XmlElement]
        public string Token { get; set; }
    }

    /// <summary>
    /// XML shape of a license file, one hash per file.
    /// </summary>
    [XmlRoot("HashHolderClass")]
    public class XmlHashHolderClass
    {
        [XmlElement]
        public string Hash { get; set; }
    }
}
