using Avalonia.Threading;
using Hypocrite.Core.Mvvm.Attributes;
using Hypocrite.Localization;
using Hypocrite.Mvvm;
using GalnoNia.Backend.Services;
using GalnoNia.Backend.Services.Models;
using GalnoNia.Backend.Utils;

namespace GalnoNia.ViewModels.DialogViewModels;

/// <summary>
/// Shows the self-update download: bytes and speed as text, and the progress bar.
/// </summary>
public class SparkleDownloadProgressViewModel : DialogViewModelBase
{
    private SoftHubUpdater _updater;
    private string _diff = "";
    private string _speed = "";

    [Notify] public string DownloadData { get; set; } = "";
    [Notify] public double DownloadProgress { get; set; }

    /// <summary>
    /// Set when the dialog is created, before the download starts, so the first events arrive.
    /// </summary>
    public SoftHubUpdater Updater
    {
        get => _updater;
        set
        {
            if (_updater != null)
                _updater.DownloadChanged -= OnDownloadChanged;
            _updater = value;
            if (_updater != null)
                _updater.DownloadChanged += OnDownloadChanged;
        }
    }

    private void OnDownloadChanged(DownloadData data)
    {
        // Events come from the download's threads.
        Dispatcher.UIThread.Post(() =>
        {
            switch (data.UpdateType)
            {
                case DownloadUpdateType.Validating:
                    DownloadData = LocalizationManager.GetValue("ProductsPage.UpdateValidating");
                    return;
                case DownloadUpdateType.Progress:
                    DownloadProgress = data.Progress * 100f;
                    return;
                case DownloadUpdateType.Speed:
                    _speed = CommonHelper.PrettifyDownloadSpeed(data.DownloadSpeed);
                    break;
                case DownloadUpdateType.Diff:
                    _diff = CommonHelper.BytesToString(data.CurrentAndTotal.current);
                    break;
            }

            DownloadData = string.IsNullOrEmpty(_speed) ? _diff : $"{_diff} ({_speed})";
        });
    }
}
