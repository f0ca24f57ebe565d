/*
 * Classifies the running OS and process architecture into a PlatformType and bases per-platform
 * choices on it: the executable extension, the application data folder, and the program used to
 * open links or reveal a file. Administrator checks use the Windows role on Windows and the
 * effective user id elsewhere. IsRunningInsideSnap is a settable flag that nothing here reads.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading.Tasks;
using Mono.Unix.Native;
using GalnoNia.Native.DataHolders;

namespace GalnoNia.Native.Utils;

public class PlatformUtils
{
  public static bool IsRunningInsideSnap { get; set; }

  public static bool IsAdministrator
  {
    get
    {
      // Outside Windows, administrator means an effective user id of 0, as reported by the POSIX
      // geteuid call.
      if(!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
      {
        return Syscall.geteuid() == 0;
      }

      var identity = WindowsIdentity.GetCurrent();
      var principal = new WindowsPrincipal(identity);
      return principal.IsInRole(WindowsBuiltInRole.Administrator);
    }
  }

  [Obsolete("Use GetExtensionStabled")]
  public static string GetExtension(bool dot = true)
  {
    var ext = string.Empty;


    // Unknown matches no case, so the result is "." when dot is set and "" when it is not; macOS
    // yields ".app".
    switch(GetPlatformType())
    {
      case PlatformType.Windows:
      case PlatformType.Windows32:
        ext = "exe";
        break;
      case PlatformType.MacOS:
      case PlatformType.MacOSArm64:
        ext = "app";
        break;
      case PlatformType.Linux:
      case PlatformType.LinuxArm64:
        return string.Empty;
    }

    return (dot ? "." : "") + ext;
  }

  public static string GetExtensionStabled(bool dot = true)
  {
    var ext = string.Empty;


    // Only Windows gets "exe". Every macOS and Linux type returns empty regardless of dot, while
    // Unknown still yields "." when dot is set.
    switch(GetPlatformType())
    {
      case PlatformType.Windows:
      case PlatformType.Windows32:
        ext = "exe";
        break;
      case PlatformType.MacOS:
      case PlatformType.Linux:
      case PlatformType.MacOSArm64:
      case PlatformType.LinuxArm64:
        return string.Empty;
    }

    return (dot ? "." : "") + ext;
  }

  /// <summary>
  /// Each OS recognises only two architectures. Anything else, such as Arm64 on Windows or 32-bit
  /// Arm on Linux, falls to Unknown.
  /// </summary>
  public static PlatformType GetPlatformType()
  {
    if(IsWindows())
    {
      if(RuntimeInformation.ProcessArchitecture == Architecture.X86)
      {
        return PlatformType.Windows32;
      }

      if(RuntimeInformation.ProcessArchitecture == Architecture.X64)
      {
        return PlatformType.Windows;
      }
    }
    else
    {
      if(IsOSX())
      {
        if(RuntimeInformation.ProcessArchitecture == Architecture.Arm64)
        {
          return PlatformType.MacOSArm64;
        }

        if(RuntimeInformation.ProcessArchitecture == Architecture.X64)
        {
          return PlatformType.MacOS;
        }
      }
      else
      {
        if(IsLinux())
        {
          if(RuntimeInformation.ProcessArchitecture == Architecture.Arm64)
          {
            return PlatformType.LinuxArm64;
          }

          if(RuntimeInformation.ProcessArchitecture == Architecture.X64)
          {
            return PlatformType.Linux;
          }
        }
      }
    }

    return PlatformType.Unknown;
  }

  public static bool IsWindows()
  {
    return RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
  }

  public static bool IsOSX()
  {
    return RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
  }

  public static bool IsLinux()
  {
    return RuntimeInformation.IsOSPlatform(OSPlatform.Linux);
  }

  public static bool OpenLink(string link)
  {
    // Returns false only for Unknown, without starting anything. Otherwise the link goes to the
    // shell, xdg-open or open.
    switch(GetPlatformType())
    {
      case PlatformType.Windows:
      case PlatformType.Windows32:
        Process.Start(new ProcessStartInfo(link)
        {
          UseShellExecute = true
        });
        return true;
      case PlatformType.Linux:
      case PlatformType.LinuxArm64:
        Process.Start("xdg-open", link);
        return true;
      case PlatformType.MacOS:
      case PlatformType.MacOSArm64:
        Process.Start("open", link);
        return true;
    }

    return false;
  }

  public static string GetApplicationDataFolder()
  {
    // Only Arm64 macOS is pointed at Library/Application Support under the user profile. Intel
    // macOS uses the runtime's ApplicationData folder, so the two can differ. Unknown gives an
    // empty string.
    switch(GetPlatformType())
    {
      case PlatformType.Windows:
      case PlatformType.MacOS:
      case PlatformType.Linux:
      case PlatformType.Windows32:
      case PlatformType.LinuxArm64:
        return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
      case PlatformType.MacOSArm64:
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Application Support");
    }

    return "";
  }

  // Open explorer with select file
  public static async Task OpenFolderAndSelectFile(string fullPath)
  {
    if(IsWindows())
    {
      using var fileOpener = new Process();
      fileOpener.StartInfo.FileName = "explorer";
      // Explorer expects backslashes, and the quotes keep a path with spaces in one /select
      // argument.
      fileOpener.StartInfo.Arguments = $"/select,\"{fullPath.Replace(@"/", @"\")}\"";
      fileOpener.Start();
      await fileOpener.WaitForExitAsync();
    }
    else
    {
      if(IsOSX())
      {
        using var fileOpener = new Process();
        fileOpener.StartInfo.FileName = "open";
        // -R reveals the item in Finder instead of opening it. The path is one argument, spaces and all.
        fileOpener.StartInfo.ArgumentList.Add("-R");
        fileOpener.StartInfo.ArgumentList.Add(fullPath);
        fileOpener.Start();
        await fileOpener.WaitForExitAsync();
      }
      else
      {
        if(IsLinux())
        {
          // Asks the desktop file manager over D-Bus to show the item. On a nonzero exit, the code
          // falls through to opening the containing folder instead.
          using var fileOpener = new Process
          {
            StartInfo = new ProcessStartInfo
            {
              FileName = "dbus-send",
              Arguments = "--print-reply --dest=org.freedesktop.FileManager1 "
                          + $"/org/freedesktop/FileManager1 org.freedesktop.FileManager1.ShowItems array:string:\"file://{fullPath}\" string:\"\"",
              UseShellExecute = true
            }
          };

          fileOpener.Start();

          await fileOpener.WaitForExitAsync();
          if(fileOpener.ExitCode == 0)
          {
            return;
          }
        }

        // This fallback is also reached directly on a system that is not Windows, macOS or Linux.
        // Shell-executing the directory opens it in the default handler, and the file itself is
        // not selected.
        using var folderOpener = new Process();

        folderOpener.StartInfo.FileName = Path.GetDirectoryName(fullPath);
        folderOpener.StartInfo.UseShellExecute = true;
        folderOpener.Start();

        await folderOpener.WaitForExitAsync();
      }
    }
  }
}
