using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Hypocrite.Core.Container;
using Hypocrite.Core.Logging.Interfaces;
using GalnoNia.Native.Interfaces;

namespace GalnoNia.NativeConcrete.Services;

/// <summary>
/// Gives the user name and a machine identifier: the SHA-1 hex of the platform UUID that ioreg
/// reports.
/// </summary>
public class MacManagementService : IManagementService
{
    private SecureString? _securedId;

    [Injection]
    private ILoggingService LoggingService { get; set; }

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
            using var process = Process.Start(new ProcessStartInfo("ioreg", "-rd1 -c IOPlatformExpertDevice")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            });
            var output = await process!.StandardOutput.ReadToEndAsync();
            await process.WaitForExitAsync();

            // The line reads: "IOPlatformUUID" = "XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX"
            id = Regex.Match(output, "\"IOPlatformUUID\"\\s*=\\s*\"([^\"]+)\"").Groups[1].Value;
        }
        catch (Exception e)
        {
            LoggingService?.Error("Error while reading platform uuid on macOS:", e);
        }

        // As on Windows, a failed read still gives an identifier: the hash of an empty string.
        var data = SHA1.HashData(Encoding.UTF8.GetBytes(id));
        _securedId = new NetworkCredential("", string.Join("", data.Select(b => b.ToString("x2")))).SecurePassword;
    }
}
