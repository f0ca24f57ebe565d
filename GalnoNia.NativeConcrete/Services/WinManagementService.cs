/*
 * Builds a machine identifier from the serial numbers that WMI reports for the baseboard, BIOS and
 * operating system. InitTaskAsync joins these serials, hashes them with SHA-1 and keeps the hex
 * result as a SecureString. GetIdentifier turns that result back into a plain string, so
 * InitTaskAsync must be awaited first.
 */
using System;
using System.Linq;
using System.Management;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using Hypocrite.Core.Container;
using Hypocrite.Core.Logging.Interfaces;
using GalnoNia.Native.Interfaces;

namespace GalnoNia.NativeConcrete.Services;

public class WinManagementService : IManagementService
{
    /// <summary>
    /// Stays null until InitTaskAsync stores a hash.
    /// </summary>
    private SecureString? _securedId;

    [Injection]
    private ILoggingService LoggingService { get; set; }

    public string GetIdentifier()
    {
        return new NetworkCredential("", _securedId).Password;
    }

    public string GetPcName()
    {
        return WindowsIdentity.GetCurrent().Name;
    }

    public async Task InitTaskAsync()
    {
        // WMI queries block, so they run on a thread-pool thread.
        await Task.Run(() =>
        {
            var id = string.Empty;

            try
            {
                using ManagementObjectSearcher searcher = new("SELECT * FROM Win32_BaseBoard");
                using var results = searcher.Get();
                foreach (var wmiObject in results)
                {
                    // Only the first object is read. A null Value throws, the catch swallows it,
                    // and that source adds nothing.
                    id += wmiObject.Properties["SerialNumber"].Value.ToString()?.Trim() ?? string.Empty;
                    break;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // Each source has its own try so that one failure leaves the others intact. Their
            // order (baseboard, BIOS, OS) is part of the hashed text, so reordering changes the
            // identifier.
            try
            {
                using ManagementObjectSearcher searcher = new("SELECT * FROM Win32_BIOS");
                using var results = searcher.Get();
                foreach (var wmiObject in results)
                {
                    id += wmiObject.Properties["SerialNumber"].Value.ToString()?.Trim() ?? string.Empty;
                    break;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            try
            {
                using ManagementObjectSearcher searcher = new("SELECT * FROM Win32_OperatingSystem");
                using var results = searcher.Get();
                foreach (var wmiObject in results)
                {
                    id += wmiObject.Properties["SerialNumber"].Value.ToString()?.Trim() ?? string.Empty;
                    break;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            try
            {
                SHA1 sha1Hash = SHA1.Create();
                //From String to byte array
                var data = sha1Hash.ComputeHash(Encoding.UTF8.GetBytes(id));
                // The 20-byte digest becomes 40 lowercase hex characters. An empty id is still
                // hashed, so a value is stored even if every query failed.
                _securedId = new NetworkCredential("", string.Join("", data.Select(b => b.ToString("x2")))).SecurePassword;
            }
            catch (Exception e)
            {
                LoggingService.Error("Error while getting uid on windows:", e);
            }
        });
    }
}
