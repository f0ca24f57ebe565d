using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace GalnoNia.NativeConcrete.Services;

/// <summary>
/// Gives the user name and a machine identifier: the SHA-1 hex of the platform UUID that ioreg
/// reports.
/// </summary>
public class MacManagementService : LinuxManagementService
{
    protected override async Task<string> ReadMachineIdTaskAsync()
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
        return Regex.Match(output, "\"IOPlatformUUID\"\\s*=\\s*\"([^\"]+)\"").Groups[1].Value;
    }
}
