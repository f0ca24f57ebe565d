using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Hypocrite.Core.Container;
using Hypocrite.Core.Logging.Interfaces;
using GalnoNia.Native.Interfaces;

namespace GalnoNia.NativeConcrete.Services;

/// <summary>
/// Gives the user name and a machine identifier: the SHA-1 hex of /etc/machine-id.
/// </summary>
public class LinuxManagementService : IManagementService
{
    private SecureString? _securedId;

    [Injection]
    protected ILoggingService LoggingService { get; set; }

    public string GetIdentifier()
    {
        return new NetworkCredential("", _securedId).Password;
    }

    public string GetPcName()
    {
        return Environment.UserName;
    }

    public async Task InitTaskAsync()
    {
        var id = string.Empty;

        try
        {
            id = await ReadMachineIdTaskAsync();
        }
        catch (Exception e)
        {
            LoggingService?.Error("Error while reading the machine id:", e);
        }

        // As on Windows, a failed read still gives an identifier: the hash of an empty string.
        var data = SHA1.HashData(Encoding.UTF8.GetBytes(id));
        _securedId = new NetworkCredential("", string.Join("", data.Select(b => b.ToString("x2")))).SecurePassword;
    }

    protected virtual async Task<string> ReadMachineIdTaskAsync()
    {
        return (await File.ReadAllTextAsync("/etc/machine-id")).Trim();
    }
}
