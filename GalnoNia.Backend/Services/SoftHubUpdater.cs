using Hypocrite.Core.Container;
using Hypocrite.Core.Logging.Interfaces;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Services.Models;
using GalnoNia.Native.Services;
using GalnoNia.Native.Utils;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace GalnoNia.Backend.Services;

/// <summary>
/// Checks for a newer build, downloads it into a temp folder under the working directory, copies
/// the updater's files into place, starts the updater and exits.
/// </summary>
public class SoftHubUpdater
{
    [Injection]
    private IAppService AppService { get; set; }

    [Injection]
    private DownloadService DownloadService { get; set; }

    [Injection]
    private DirectoryService DirectoryService { get; set; }

    [Injection]
    private ILoggingService LoggingService { get; set; }

    public event Action<DownloadData> DownloadChanged;

    /// <summary>
    /// This is async void, so callers cannot await it; every exception is caught and logged here.
    /// </summary>
    public async void TryUpdateSoftHub(Action showUpdateDialog)
    {
        try
        {
            var softHub = await AppService.GetSoftHubProduct();
            var currentSoftHubDir = Environment.CurrentDirectory;

            // Trailing separators are trimmed so "/" joins exactly once, e.g. "C:\App\" becomes
            // "C:\App/" followed by the temp folder name.
            var tmpSoftHubDir = currentSoftHubDir.TrimEnd('/')
                    .TrimEnd('\\') +
                "/" + Constants.SOFTHUB_TEMP_UPDATE_FOLDER;
            LoggingService.Info("Current tmp folder is: " + tmpSoftHubDir);
            // Leftovers from an earlier attempt are cleared first, even when no product comes
            // back.
            DirectoryService.DeleteEverythingUnderDirectory(tmpSoftHubDir);

            if (softHub == null) return;

            // Inside a snap, updating is skipped.
            if (!PlatformUtils.IsRunningInsideSnap &&
                await DownloadService.IsUpdateAvailable(softHub, currentSoftHubDir))
            {
                showUpdateDialog?.Invoke();

                await DownloadService.DownloadApp(softHub, true, false, currentSoftHubDir,
                    tmpSoftHubDir,
                    DownloadChanged, CancellationToken.None);

                Thread.Sleep(2000);

                // Only files whose relative path contains the updater folder name are copied here;
                // the rest of the download stays in the temp folder.
                UpdateUpdater(tmpSoftHubDir,
                    currentSoftHubDir.TrimEnd('/').TrimEnd('\\'));

                RunUpdater();

                // The desktop lifetime is shut down normally; any other lifetime ends the process
                // directly.
                if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime
                    desktop)
                    desktop.Shutdown();
                else
                    Environment.Exit(0);
            }
        }
        catch (Exception e)
        {
            LoggingService.Error("Errors while updating SoftHub: ", e);
        }
    }

    private void UpdateUpdater(string source, string destination)
    {
        if (!Directory.Exists(source)) return;

        source = source.TrimEnd('/').TrimEnd('\\');

        var filesPaths = Directory.GetFiles(source, "*", SearchOption.AllDirectories);

        for (var i = 0; i < filesPaths.Length; i++)
        {
            var path = filesPaths[i];
            var relativePath = Path.GetRelativePath(source, path).Trim('/').Trim('\\');

            // Contains matches the name anywhere in the relative path, including inside file
            // names.
            if (relativePath.Contains(Constants.UPDATER_FOLDER_NAME))
            {
                LoggingService.Info(
                    $"Updating GalnoNia.Updater... Real path: {path}, Relative: {relativePath}");

                var resultPath = destination + '/' + relativePath;

                try
                {
                    var directory = Path.GetDirectoryName(resultPath);
                    if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);
                    // A failed copy is logged and skipped; the remaining files are still copied.
                    File.Copy(path, resultPath, true);
                }
                catch (Exception e)
                {
                    LoggingService.Error("Error while swapping the file: " + path + ": \n", e);
                }
            }
        }

        LoggingService.Info("Done updating SoftHub.Updater");
    }

    private void RunUpdater()
    {
        var currentSoftHubDir = Environment.CurrentDirectory;

        // This is the same folder UpdateUpdater copied into, because both start from the working
        // directory.
        var updaterPath =
            $"{currentSoftHubDir.TrimEnd('/').TrimEnd('\\')}/{Constants.UPDATER_FOLDER_NAME}/GalnoNia.Updater{PlatformUtils.GetExtensionStabled(true)}";

        LoggingService.Info("Trying to run updater under the path: " + updaterPath);
        if (File.Exists(updaterPath))
        {
            if (PlatformUtils.IsWindows())
            {
                var process = new Process
                {
                    StartInfo =
                    {
                        RedirectStandardOutput = false,
                        // The verb takes effect only through the shell.
                        UseShellExecute = true,
                        Verb = "runas",
                        FileName = updaterPath
                    }
                };
                process.Start();

                LoggingService.Info("Windows updater started by path: " + updaterPath);
            }
            else if (PlatformUtils.IsLinux() || PlatformUtils.IsOSX())
            {
                if (PlatformUtils.IsOSX())
                {
                    var iconRootUpdater =
                        $"{currentSoftHubDir.TrimEnd('/').TrimEnd('\\')}/{Constants.UPDATER_FOLDER_NAME}/logo.icns";
                    if (File.Exists(iconRootUpdater))
                        try
                        {
                            // A failure to set the icon is only logged, and the updater still
                            // starts.
                            MacIconHelper.SetIconForFile(iconRootUpdater, updaterPath);
                        }
                        catch (Exception e)
                        {
                            LoggingService.Error("Icns file for app updater not found:", e);
                        }
                }

                // Downloaded files come without the execute bit, which "$0" needs.
                File.SetUnixFileMode(updaterPath, File.GetUnixFileMode(updaterPath) |
                    UnixFileMode.UserExecute | UnixFileMode.GroupExecute | UnixFileMode.OtherExecute);

                // bash -c "$0" runs the path passed as $0, quoted, so spaces in the path do not
                // split it.
                var linuxUpdaterProcess = new ProcessStartInfo
                {
                    FileName = "/bin/bash",
                    UseShellExecute = false,
                    RedirectStandardOutput = false,
                    ArgumentList = { "-c", "\"$0\"", updaterPath }
                };

                Process.Start(linuxUpdaterProcess);

                LoggingService.Info("Linux/MacOS updater started by path: " + updaterPath);
            }
        }
    }
}
