/*
 * Backs the products page: InitTaskAsync reads every app, fills in the installed, update and
 * activation state of the visible ones, swaps them into Products under ProductsLock, and starts
 * one background poller. The poller checks every 500 ms whether a process with each product's name
 * is running and sets IsRunning on the UI thread. The remaining handlers register an existing
 * install, download or update an app with per-product cancellation, start an app, and stop one.
 * Dispose stops the poller through a flag and by dropping the thread reference.
 */
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Hypocrite.Core.Container;
using Hypocrite.Core.Container.Extensions;
using Hypocrite.Core.Container.Interfaces;
using Hypocrite.Core.Interfaces;
using Hypocrite.Core.Logging.Interfaces;
using Hypocrite.Core.Mvvm;
using Hypocrite.Localization;
using GalnoNia.Backend;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Database.Services;
using GalnoNia.Backend.Database.Services.Interfaces;
using GalnoNia.Backend.Services;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Backend.Services.Models;
using GalnoNia.Backend.Utils;
using GalnoNia.Native.DataHolders;
using GalnoNia.Native.Services;
using GalnoNia.Native.Utils;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using PlatformType = GalnoNia.Native.DataHolders.PlatformType;
using CommonProduct = GalnoNia.Backend.Database.Models.Product;

namespace GalnoNia.Models.HomeModels;

// Page model that handles products list
public class ProductsPageModel : BindableObject, IDisposable
{
    [Injection]
    private IWebService WebService { get; set; }

    [Injection]
    private IAppService AppService { get; set; }

    [Injection]
    private IAppLicenseService LicenseService { get; set; }

    [Injection]
    private IWindowProgressService ProgressService { get; set; }

    [Injection]
    private IAdditionalTranslationService AdditionalTranslationService { get; set; }

    [Injection]
    private ISettingsService SettingsService { get; set; }

    [Injection]
    private ILoggingService LoggingService { get; set; }

    [Injection]
    private DirectoryService DirectoryService { get; set; }

    [Injection]
    private ILightContainer LightContainer { get; set; }

    /// <summary>
    /// This injected DownloadService is used for update checks, while HandleAppInstall resolves a
    /// DownloadService from LightContainer for each download.
    /// </summary>
    [Injection]
    private DownloadService DownloadService { get; set; }

    /// <summary>
    /// Serializes InitTaskAsync's check-and-start of the poller against Dispose clearing the thread
    /// reference.
    /// </summary>
    private object _checkRunningAppsThreadLock = new object();

    /// <summary>
    /// Set to true by Dispose and reset to false just before a new poller starts; the poller reads
    /// it on each pass and after each product.
    /// </summary>
    private bool _stopCheckRunningAppsThread;

    /// <summary>
    /// The poller keeps running only while this field still points at it, so a thread that Dispose
    /// dropped stops even after the flag is reset.
    /// </summary>
    private Thread? _checkRunningAppsThread;

    /// <summary>
    /// Keyed by product Id; a new download of the same product overwrites the previous source.
    /// </summary>
    private readonly Dictionary<int, CancellationTokenSource> cancelTokens = [];

    // Locks
    public object ProductsLock = new object();

    // Collections
    public ObservableCollection<CommonProduct> Products { get; set; } = new ObservableCollection<CommonProduct>();
    // Public

    public async Task InitTaskAsync()
    {
        // Paired with the RemoveWaiter call at the end of this method.
        ProgressService.AddWaiter();

        // Get all the applications from the database
        var prods = await AppService.ReadAppsTaskAsync();

        // Only visible products get their status filled in; hidden ones are filtered out of
        // Products below.
        foreach (var pr in prods)
        {
            // Update product status
            if (pr.IsVisibleBool)
            {
                // Check if product is installed
                pr.IsProductInstalled = IsProductInstalled(pr);
                // Returns false when the product has no settings entry, so an app that was never
                // installed shows no update.
                pr.IsUpdateAvailable = await IsUpdateAvailable(pr);
                // A product counts as activated when the check against ACCESS_TYPE_NONE returns
                // anything other than NotActivated.
                pr.IsAppActivatedBool = await LicenseService.IsAppActivated(pr, AppLicenseService.ACCESS_TYPE_NONE) != IsAppActivatedResult.NotActivated;
            }
        }

        // Update the collection
        lock (ProductsLock)
        {
            Products.Clear();
            RaisePropertyChanged(nameof(Products));

            // Only visible products are added.
            Products.AddRange(prods.Where(x => x.IsVisibleBool));
            RaisePropertyChanged(nameof(Products));
        }

        // Start application status check thread
        lock (_checkRunningAppsThreadLock)
        {
            // Later calls reuse the running poller; a new poller starts only when none exists or
            // Dispose has cleared the reference.
            if (_checkRunningAppsThread is null)
            {
                _stopCheckRunningAppsThread = false;
                // A background thread does not keep the process alive on exit.
                _checkRunningAppsThread = new Thread(CheckRunningApps)
                {
                    IsBackground = true
                };
                _checkRunningAppsThread.Start();
            }
        }

        // Hide a progress bar
        ProgressService.RemoveWaiter();
    }

    /// <summary>
    /// The path is folder, ExecPath and the platform extension joined with no separator, so one of
    /// them must carry the slash: folder "C:/Apps/Foo", ExecPath "/bin/foo" and ".exe" give
    /// "C:/Apps/Foo/bin/foo.exe".
    /// </summary>
    public bool IsProductInstalled(CommonProduct product)
    {
        // Get JSON of this product
        var jsp = SettingsService.GetJsonProduct(product);

        // Check if exe file exists
        if (jsp is not null && File.Exists($@"{jsp.PathToFolder}{jsp.ExecPath}{PlatformUtils.GetExtensionStabled()}"))
        {
            return true;
        }

        // None of it exacutables existed
        return false;
    }

    public async Task<bool> IsUpdateAvailable(CommonProduct product)
    {
        // Get JSON of this product
        var jsp = SettingsService.GetJsonProduct(product);

        // Short-circuits, so DownloadService is called only when a settings entry exists.
        return jsp is not null && await DownloadService.IsUpdateAvailable(product, jsp.PathToFolder);
    }

    /// <summary>
    /// Registers an existing install from the executable the user picked. Any selection other than
    /// exactly one file is ignored. The extension is stripped, and the install folder is then taken
    /// from DirectoryService using the ExecPath segments: "/bin/foo" trims to "bin/foo" and splits
    /// into ["bin","foo"]. The product is then saved to settings with that folder.
    /// </summary>
    public void HandleFileSelect(IReadOnlyList<IStorageFile> files, CommonProduct product)
    {
        if (files.Count != 1)
        {
            return;
        }

        // Get the file path
        var uri = files[0].Path;

        // Get exec path without slashes
        var execPathSplitted = product.ExecPath.Trim('/').Trim('\\').Split('/');

        // Get path without an extension (the local path keeps a Windows drive letter without a leading slash)
        var pathWithoutExtension = DirectoryService.GetPathWithoutFileExtension(uri.LocalPath);

        // Get path to the product folder without an exec path
        var pathWithoutExecutable = DirectoryService.GetFirstPathPart(pathWithoutExtension, execPathSplitted);

        // Add product settings
        SettingsService.AddProduct(product, pathWithoutExecutable);

        // Save changes
        SettingsService.SaveSettings();
    }

    /// <summary>
    /// A fresh install needs exactly one chosen folder and installs into folder + "/" + product
    /// name, so "/home/u/Apps" and "Foo" give "/home/u/Apps/Foo". An update ignores the folders and
    /// reuses the saved folder with its trailing slash trimmed. Both cases need an internet
    /// connection.
    /// </summary>
    public async Task HandleAppInstall(IReadOnlyList<IStorageFolder> folders, CommonProduct product, bool isUpdate = false)
    {
        // A null folders list makes folders?.Count null, which is not equal to 1, so a fresh
        // install returns here.
        if ((!isUpdate && folders?.Count != 1) || !WebService.HasInternetConnection)
        {
            return;
        }

        // Choose path
        var toPath = isUpdate ? SettingsService.GetJsonProduct(product).PathToFolder.TrimEnd('/') : $"{folders[0].Path.LocalPath}/{product.Name}";

        // Create directory
        Directory.CreateDirectory(toPath);

        // Set cancellation tokens
        var cts = new CancellationTokenSource();
        // Stored before the download starts so HandleCancellation can cancel it while the download
        // is running.
        cancelTokens[product.Id] = cts;

        // Download app
        await LightContainer.Resolve<DownloadService>().DownloadApp(product, isUpdate, toPath, (DownloadData da) =>
        {
            // Maps each download update kind onto the product's bound display properties.
            switch (da.UpdateType)
            {
                case DownloadUpdateType.Validating:
                    {
                        // While validating, the speed field shows localized text in place of a
                        // speed.
                        product.DownloadSpeed = LocalizationManager.GetValue("ProductsPage.UpdateValidating");
                        break;
                    }
                case DownloadUpdateType.Speed:
                    {
                        product.DownloadSpeed = CommonHelper.PrettifyDownloadSpeed(da.DownloadSpeed);
                        break;
                    }
                case DownloadUpdateType.Progress:
                    {
                        // Update progress bar data
                        if (isUpdate)
                        {
                            // Progress is used only for updates; it is scaled to percent and
                            // truncated, so 0.427 becomes 42.
                            product.DownloadProgress = (int)(da.Progress * 100f);
                        }

                        break;
                    }
                // For an update, only the current byte count is shown. For a fresh install,
                // current/total gives the percent, so 30 of 120 bytes gives 25, along with a
                // current/total text.
                case DownloadUpdateType.Diff:
                    {
                        if (isUpdate)
                        {
                            product.DownloadDiff = CommonHelper.BytesToString(da.CurrentAndTotal.current);
                        }
                        else
                        {
                            // Update progress bar data
                            product.DownloadProgress = (int)((float)da.CurrentAndTotal.current / da.CurrentAndTotal.total * 100f);

                            // Update downloaded and total bytes count
                            product.DownloadDiff = CommonHelper.PrettifyDownloadDiff(da.CurrentAndTotal);
                        }

                        break;
                    }
            }
        }, cts.Token);

        // Hide a progress bar
        ProgressService.RemoveWaiter();
    }

    /// <summary>
    /// Builds the same executable path as IsProductInstalled and starts the app only if the file
    /// exists and the poller has not marked it running. The Mac icon and the execute bit are
    /// applied before the process starts.
    /// </summary>
    public void HandleAppStart(CommonProduct product)
    {
        // Get json product
        var jsonProduct = SettingsService.GetJsonProduct(product);
        if (jsonProduct == null)
        {
            return;
        }

        // Get executable file path
        var fullPath = $@"{jsonProduct.PathToFolder}{jsonProduct.ExecPath}{PlatformUtils.GetExtensionStabled()}";

        // Start specified application
        if (!string.IsNullOrEmpty(fullPath) && File.Exists(fullPath) && !product.IsRunning)
        {
            // Try set icon on mac
            TrySetImageOnMac(jsonProduct);

            // Grant execute permission
            GrantExecutePermission(fullPath);

            // Run an application asynchronously
            Process.Start(new ProcessStartInfo
            {
                FileName = fullPath,
                ErrorDialog = true,
                UseShellExecute = true,
                RedirectStandardOutput = false,
                RedirectStandardError = false,
                WorkingDirectory = Path.GetDirectoryName(fullPath)
            });
        }
    }

    /// <summary>
    /// Runs chmod a+x on macOS and Linux and waits for it, so the bit is set before HandleAppStart
    /// launches the file; failures are logged, not thrown.
    /// </summary>
    private void GrantExecutePermission(string filePath)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX) || RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            try
            {
                // Create start info
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = "/bin/chmod";
                // ArgumentList passes each argument as-is, so a path containing spaces reaches
                // chmod as one argument.
                startInfo.ArgumentList.Add("a+x");
                startInfo.ArgumentList.Add(filePath);
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;

                // Run process
                using (Process process = Process.Start(startInfo))
                {
                    // Process.Start can return null, which the null-conditional call handles.
                    process?.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                LoggingService.Error($"Exception granting permission: {filePath}", ex);
            }
        }
    }

    /// <summary>
    /// Runs only on the two macOS platform types and only when logo.icns exists in the product
    /// folder; the icon is applied to the executable path without the extension, and helper
    /// exceptions are logged.
    /// </summary>
    public void TrySetImageOnMac(JsonProduct pr)
    {
        if (PlatformUtils.GetPlatformType() == PlatformType.MacOS || PlatformUtils.GetPlatformType() == PlatformType.MacOSArm64)
        {
            var icnsFilePath = $"{pr.PathToFolder}/logo.icns";
            if (File.Exists(icnsFilePath))
            {
                try
                {
                    var executablePath = $"{pr.PathToFolder}{pr.ExecPath}";
                    MacIconHelper.SetIconForFile(icnsFilePath, executablePath);
                }
                catch (Exception ex)
                {
                    LoggingService.Error($"Icns file for app {pr.Name} not found:", ex);
                }
            }
        }
    }

    /// <summary>
    /// Stops the app by process name, truncated exactly as the poller does so both look up the same
    /// name. Only the first matching process is killed.
    /// </summary>
    public void HandleAppStop(CommonProduct product)
    {
        string processName = product.ProcessName;
        if (PlatformUtils.GetPlatformType() == PlatformType.MacOS || PlatformUtils.GetPlatformType() == PlatformType.MacOSArm64)
        {
            // In MacOS .net 8 process returns 15 letters max
            if (product.ProcessName.Length > 15)
            {
                // For example, "VeryLongProductName" (19 letters) becomes "VeryLongProduct".
                processName = product.ProcessName.Substring(0, 15);
            }
        }
        try
        {
            // Get process if running
            var pr = Process.GetProcessesByName(processName);
            if (pr.Length > 0)
            {
                try
                {
                    pr[0].Kill();
                }
                catch (Exception ex)
                {
                    LoggingService.Error($"Exception occured while trying to kill {product.Name} process", ex);
                }
            }
        }
        catch (Exception ex)
        {
            LoggingService.Error($"Problem running HandleAppStop:", ex);
        }
    }

    /// <summary>
    /// Cancels the latest download token stored for the product's Id; a missing token is only
    /// logged as a warning.
    /// </summary>
    public void HandleCancellation(CommonProduct product)
    {
        if (cancelTokens.TryGetValue(product.Id, out var cts))
        {
            cts.Cancel();
        }
        else
        {
            LoggingService.Warn($"Cancellation token was not found for the {product.Name} product");
        }
    }

    // Private
    private void CheckRunningApps()
    {
        // Local function
        void SetRunning(CommonProduct product, bool isRunning)
        {
            // Set IsRunning value
            try
            {
                // Invoke blocks the poller until the UI thread has set IsRunning, so bound
                // properties change on the UI thread.
                Dispatcher.UIThread.Invoke(() =>
                {
                    product.IsRunning = isRunning;
                });
            }
            catch (TaskCanceledException)
            {
                // This will be thrown when exiting while task is running
            }
        }

        // Any exception ends the poller after it is logged.
        try
        {
            // A poller that Dispose dropped ends here even if a later init has cleared the stop flag.
            while (!_stopCheckRunningAppsThread && _checkRunningAppsThread == Thread.CurrentThread)
            {
                int count;
                // The count is a snapshot; each item is fetched again under the lock below, and
                // the lock is released during the process lookup.
                lock (ProductsLock)
                {
                    count = Products.Count;
                }

                for (int i = 0; i < count; i++)
                {
                    CommonProduct product;
                    lock (ProductsLock)
                    {
                        // If InitTaskAsync clears Products mid-pass, an index past the new end
                        // yields null and is skipped; for example, with a count of 5 and an
                        // emptied list, every index is skipped.
                        product = i < Products.Count ? Products[i] : null;
                    }

                    if (product is null)
                    {
                        continue;
                    }

                    string processName = product.ProcessName;
                    if (PlatformUtils.GetPlatformType() == PlatformType.MacOS || PlatformUtils.GetPlatformType() == PlatformType.MacOSArm64)
                    {
                        // In MacOS .net 8 process returns 15 letters max
                        if (product.ProcessName.Length > 15)
                        {
                            // Same 15-letter truncation as HandleAppStop, so both match the same
                            // process names.
                            processName = product.ProcessName.Substring(0, 15);
                        }
                    }

                    // Check wether the application is running
                    var pr = Process.GetProcessesByName(processName);

                    // Set product running status
                    SetRunning(product, pr.Length > 0);

                    // Checked after each product so Dispose takes effect mid-pass instead of after
                    // the full list.
                    if (_stopCheckRunningAppsThread)
                    {
                        break;
                    }
                }

                // Set delay
                Thread.Sleep(500);
            }
        }
        catch (Exception ex)
        {
            LoggingService.Error("Problem running CheckRunningApps service:", ex);
        }
    }

    /// <summary>
    /// Does not join the poller: it sets the stop flag, then drops the thread reference so the
    /// poller exits at its next check. A later InitTaskAsync can then start a new poller.
    /// </summary>
    public void Dispose()
    {
        _stopCheckRunningAppsThread = true;

        lock (_checkRunningAppsThreadLock)
        {
            if (_checkRunningAppsThread is not null && _checkRunningAppsThread.IsAlive)
            {
                _checkRunningAppsThread = null;
            }
        }
    }
}
