/*
 * Installs or updates a product folder. It fetches a remote hash manifest for the current platform
 * and compares it with the local manifest, and optionally with hashes computed from the files on
 * disk. It then downloads only the entries that are new, changed or flagged by that disk check.
 * Each file download sends byte counts through ProgressChangedSafe, which keeps run totals and a
 * per-second speed and reports both to the callbacks DownloadApp has subscribed. The remote
 * manifest is saved as the local one, and the product registered in settings, only after every
 * file succeeds; a cancel wipes the folder instead.
 */
using HashComputer.Backend.Entities;
using HashComputer.Backend.Services;
using Hypocrite.Core.Container;
using Hypocrite.Core.Interfaces;
using Hypocrite.Core.Logging.Interfaces;
using GalnoNia.Backend.Database.Models;
using GalnoNia.Backend.Extensions;
using GalnoNia.Backend.Services.Interfaces;
using GalnoNia.Backend.Services.Models;
using GalnoNia.Backend.Services.Requests;
using GalnoNia.Backend.Utils;
using GalnoNia.Native.Services;
using GalnoNia.Native.Utils;

namespace GalnoNia.Backend.Services;

public class DownloadService
{
    [Injection] private ISettingsService SettingsService { get; set; }
    [Injection] private IWindowProgressService ProgressService { get; set; }
    [Injection] private ILoggingService LoggingService { get; set; }
    [Injection] private IWebService WebService { get; set; }
    [Injection] private DirectoryService DirectoryService { get; set; }
    [Injection] private IComputerService ComputerService { get; set; }

    /// <summary>
    /// Bytes expected for the whole run, taken from the manifest's TotalSize; it is the second
    /// value of every Diff report.
    /// </summary>
    private ulong _totalRequiredBytes;
    /// <summary>
    /// Bytes received so far across all files of the run; zeroed by OnEnd.
    /// </summary>
    private ulong _totalDownloadedBytes;
    /// <summary>
    /// Start of the current one-second speed window; its default value is old enough that the first
    /// progress callback closes a window at once.
    /// </summary>
    private DateTime _lastUpdate;
    /// <summary>
    /// Bytes received since _lastUpdate; becomes DownloadSpeed when the window closes.
    /// </summary>
    private ulong _frameTotalBytes;
    private ulong _downloadSpeed;
    /// <summary>
    /// Serialises ProgressChanged so concurrent progress callbacks don't interleave updates of the
    /// counters and the window.
    /// </summary>
    private object _progressChangedLock = new object();
    /// <summary>
    /// Returns true when the remote manifest's Version differs from the local one, or when no local
    /// manifest exists yet. It returns false when the request fails, the manifest parses to null,
    /// or an exception is caught and logged. The download goes to the temporary file name, so the
    /// installed manifest is only read here.
    /// </summary>
    public async Task<bool> IsUpdateAvailable(Product product, string dir)
    {
        var hashFilePath = dir + "/" + Constants.TMP_COMPUTED_HASH_FILENAME;
        var existedHashFilePath = dir + "/" + Constants.COMPUTED_HASH_FILENAME;
        var platformFolderName = CommonHelper.GetPlatformFolderName();
        
        var requestResult = await WebService.ExecuteRequestTaskAsync(new FileRequest(product.DownloadLink + "/" + platformFolderName + "/" + Constants.COMPUTED_HASH_FILENAME, hashFilePath));

        if (requestResult.IsExecutedNormally)
        {
            try
            {
                var hashes = JsonHelper.SmartParse<ComputedHashJson>(File.ReadAllText(hashFilePath));
                
                if (hashes == null) return false;
                
                if (File.Exists(hashFilePath))
                    File.Delete(hashFilePath);
                
                var existedHashes = new ComputedHashJson();
                
                if (File.Exists(existedHashFilePath))
                    existedHashes = JsonHelper.SmartParse<ComputedHashJson>(File.ReadAllText(existedHashFilePath));
                else return true;
                
                // Only the versions are compared; per-file hashes are not looked at here.
                return existedHashes.Version != hashes.Version;
            }
            catch (Exception e)
            {
                LoggingService.Error("Error while check for update " + product.Name, e);
            }
        }

        return false;

    }
    /// <summary>
    /// Overload that verifies the real files and installs into the same folder that holds the
    /// manifests.
    /// </summary>
    public async Task DownloadApp(Product product, bool isUpdate, string dir, Action<DownloadData> progressChanged,
        CancellationToken cancellationToken)
    {
        await DownloadApp(product, isUpdate, true, dir, dir, progressChanged, cancellationToken);
    }
    
    /// <summary>
    /// dir holds the manifests and is what gets wiped on cancel and registered in settings, while
    /// outDir receives the product files. The caller's callback joins the shared event for the run
    /// and is removed by OnEnd on each return below, including after a caught error.
    /// </summary>
    public async Task DownloadApp(Product product, bool isUpdate, bool checkRealFiles, string dir, string outDir, Action<DownloadData> progressChanged,
        CancellationToken cancellationToken)
    {
        var hashFilePath = dir + "/" + Constants.TMP_COMPUTED_HASH_FILENAME;
        var existedHashFilePath = dir + "/" + Constants.COMPUTED_HASH_FILENAME;
        var platformFolderName = CommonHelper.GetPlatformFolderName();
        
        // Subscribing here lets the byte-level Diff and Speed reports from the download layer
        // reach this caller.
        _currentDownloadSpeedHandler += progressChanged;
        
        ProgressService.AddWaiter();
        var requestResult = await WebService.ExecuteRequestTaskAsync(new FileRequest(product.DownloadLink + "/" + platformFolderName + "/" + Constants.COMPUTED_HASH_FILENAME, hashFilePath));

        if (requestResult.IsExecutedNormally)
        {
            try
            {
                var hashes = JsonHelper.SmartParse<ComputedHashJson>(File.ReadAllText(hashFilePath));
                if (hashes == null)
                {
                    OnEnd(progressChanged);
                    return;
                }

                _totalRequiredBytes = hashes.TotalSize;
                
                var existedHashes = new ComputedHashJson();
                // Keys whose on-disk hash is missing or differs from the local manifest; they are
                // re-downloaded even when the manifest entries match the remote ones.
                var forceUpdate = new List<string>();

                // Validation runs only for updates with an existing local manifest; a fresh
                // install leaves existedHashes empty, so every entry is downloaded.
                if (isUpdate && File.Exists(existedHashFilePath))
                {
                    progressChanged?.Invoke(new DownloadData { UpdateType = DownloadUpdateType.Validating });
                    existedHashes = JsonHelper.SmartParse<ComputedHashJson>(File.ReadAllText(existedHashFilePath));

                    if (checkRealFiles)
                    {
                        // Hashes what is actually in dir, so files deleted or edited since the
                        // last install are caught.
                        var checkValue = await ComputerService.ComputeHashPure(new()
                        {
                            Path = dir,
                            TaskNumber = 8
                        });

                        // Example: the local manifest lists "bin/a.dll" with X; if the scan has no
                        // "bin/a.dll" or reports Y for it, the key goes into forceUpdate.
                        foreach (var hash in existedHashes.ComputedHashes)
                        {
                            if (!checkValue.ComputedHashes.ContainsKey(hash.Key))
                            {
                                forceUpdate.Add(hash.Key);
                                continue;
                            }

                            if (checkValue.ComputedHashes[hash.Key] != hash.Value)
                            {
                                forceUpdate.Add(hash.Key);
                            }
                        }
                    }
                }
                
                // The loop index drives progress: with 40 entries, the report before the 11th is
                // 10/40 = 0.25, so it counts files handled, not bytes.
                var hashArray = hashes.ComputedHashes.ToArray();
                hashArray.Shuffle();
                
                for (var i = 0; i < hashArray.Length; i++)
                {
                    // Cancellation is checked once per file; the whole of dir is then wiped, so no
                    // partial install remains.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        OnCancel(dir);
                        OnEnd(progressChanged);
                        return;
                    }
                    
                    var hash = hashArray[i];
                    progressChanged?.Invoke(new DownloadData { UpdateType = DownloadUpdateType.Progress, Progress = (float)i / hashArray.Length });
                    
                    // Manifest keys come from the server; a key such as "../x" that resolves
                    // outside outDir is skipped rather than written.
                    if (!IsInsideFolder(outDir, hash.Key))
                    {
                        LoggingService.Warn("Skipping file outside of the installation folder: " + hash.Key);
                        continue;
                    }
                    
                    var directory = DirectoryService.GetDirectoryFromFilePath(hash.Key);
                    
                    // Creates the file's parent folder; CreateDirectory does not fail when it
                    // already exists.
                    Directory.CreateDirectory(outDir + "/" + directory);
                    
                    // A file is fetched on a fresh install, when there is no local manifest data,
                    // when its key is new or its hash changed, or when the disk check flagged it;
                    // otherwise the installed copy is kept.
                    if (!isUpdate || existedHashes.ComputedHashes == null || !existedHashes.ComputedHashes.ContainsKey(hash.Key) || existedHashes.ComputedHashes[hash.Key] != hash.Value || forceUpdate.Contains(hash.Key))
                    {
                        var fromPath = product.DownloadLink + "/" + platformFolderName + "/" + hash.Key;
                        var toPath = outDir + "/" + hash.Key;
                        await DownloadFile(fromPath, toPath, cancellationToken);
                    }
                }
                
                // The remote manifest becomes the local one only after all files succeed, because
                // a failed file throws out of the loop before this line; the next update compares
                // against it.
                await DownloadFile(product.DownloadLink + "/" + platformFolderName + "/" + Constants.COMPUTED_HASH_FILENAME, existedHashFilePath, cancellationToken);
                
                // A cancel during the last file (or the hash file) ends as the loop's does.
                if (cancellationToken.IsCancellationRequested)
                {
                    OnCancel(dir);
                    OnEnd(progressChanged);
                    return;
                }
                
                // Registering and saving come last, so a product whose run failed or was cancelled
                // is not added.
                SettingsService.AddProduct(product, dir);
                SettingsService.SaveSettings();
            }
            catch (Exception e)
            {
                LoggingService.Error("Error while downloading " + product.Name, e);
            }
        }

        // Removes the temporary manifest after a successful run or a caught error.
        if (File.Exists(hashFilePath))
            File.Delete(hashFilePath);
        
        OnEnd(progressChanged);

    }
    
    /// <summary>
    /// Deletes any existing file first, so the request writes fresh content, and reports bytes
    /// through ProgressChangedSafe. A failure that is not a cancel throws IOException, which
    /// DownloadApp's catch logs, ending the run.
    /// </summary>
    private async Task DownloadFile(string downloadLink, string filePath, CancellationToken cancellationToken)
    {
        if (File.Exists(filePath))
            File.Delete(filePath);
        
        var result = await WebService.ExecuteRequestTaskAsync(new FileRequest(downloadLink, filePath, onProgressChange: ProgressChangedSafe, cancellationToken: cancellationToken));
        
        var succeeded = result.IsExecutedNormally;
        // A failed file stops the install before it is saved; a cancelled one is left to the
        // caller's cancellation check, which cleans the folder.
        if (!succeeded && !cancellationToken.IsCancellationRequested)
            throw new IOException("Could not download " + downloadLink);
    }
    
    /// <summary>
    /// GetFullPath collapses ".." segments before the comparison. The trailing "/" on the base
    /// stops a sibling such as "/opt/app2" passing for "/opt/app", and the length check rejects a
    /// key that resolves to the base itself. Example: base "/opt/app" with key "../etc/x" gives
    /// "/opt/etc/x", which is rejected. The comparison is ordinal, so case must match exactly.
    /// </summary>
    private static bool IsInsideFolder(string baseDir, string relativePath)
    {
        var basePath = Path.GetFullPath(baseDir + "/");
        var fullPath = Path.GetFullPath(baseDir + "/" + relativePath);
        return fullPath.StartsWith(basePath, StringComparison.Ordinal) && fullPath.Length > basePath.Length;
    }
    
    private void OnCancel(string dirToClean)
    {
        DirectoryService.DeleteEverythingUnderDirectory(dirToClean);
    }

    /// <summary>
    /// Unsubscribes this run's callback and zeroes the byte counters, so the next run counts from
    /// zero; DownloadSpeed and _lastUpdate are kept.
    /// </summary>
    private void OnEnd(Action<DownloadData> progressChanged)
    {
        _currentDownloadSpeedHandler -= progressChanged;
        _frameTotalBytes = 0;
        _totalDownloadedBytes = 0;
    }

    /// <summary>
    /// Passed to every FileRequest; the lock keeps the counters and the one-second window
    /// consistent when callbacks arrive from several threads.
    /// </summary>
    public void ProgressChangedSafe(ulong bytes)
    {
        lock (_progressChangedLock)
        {
            ProgressChanged(bytes);
        }
    }
    
    /// <summary>
    /// Adds each chunk to the window and run totals, then reports Diff. Once a second has passed
    /// since the window opened, the bytes gathered so far are published as DownloadSpeed, and this
    /// chunk starts the new window. Example: 300 KB and 200 KB arrive within a second; the next
    /// call after the second reports a speed of 500 KB, and its own bytes begin the next window.
    /// </summary>
    private void ProgressChanged(ulong bytes)
    {
        var now = DateTime.Now;
        var diff = now - _lastUpdate;

        if (diff.TotalMilliseconds >= 1000)
        {
            _lastUpdate = DateTime.Now;

            DownloadSpeed = _frameTotalBytes;
            _frameTotalBytes = 0;
        }

        _frameTotalBytes += bytes;
        _totalDownloadedBytes += bytes;
        _currentDownloadSpeedHandler?.Invoke(new DownloadData { UpdateType = DownloadUpdateType.Diff, CurrentAndTotal = (_totalDownloadedBytes, _totalRequiredBytes) });
    }
    
    /// <summary>
    /// Setting it raises a Speed report to the subscribed callbacks; only ProgressChanged sets it.
    /// </summary>
    public ulong DownloadSpeed
    {
        get => _downloadSpeed;
        private set
        {
            _downloadSpeed = value;
            _currentDownloadSpeedHandler?.Invoke(new DownloadData { UpdateType = DownloadUpdateType.Speed, DownloadSpeed = value });
        }
    }
    
    /// <summary>
    /// Combined callbacks of the runs in progress; each receives the Diff and Speed reports of
    /// every download made through this instance.
    /// </summary>
    private event Action<DownloadData>? _currentDownloadSpeedHandler;
}
