/*
 * Models a catalogue product together with its UI state. Plain properties hold the stored data.
 * Properties marked Notify pass their values through RaiseAndSetIfChanged, so bound views can
 * follow install, download, update, run and activation state. Two computed flags turn raw stored
 * values into booleans.
 */
using Avalonia.Media.Imaging;
using Hypocrite.Core.Extensions;
using Hypocrite.Core.Mvvm;
using Hypocrite.Core.Mvvm.Attributes;
using GalnoNia.Native.DataHolders;

namespace GalnoNia.Backend.Database.Models;

public class Product : BindableObject
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string TitleName { get; set; }
    public int? SmallDescriptionId { get; set; }

    /// <summary>
    /// Each notifying setter stores into the property's own backing field, reached through the
    /// field keyword, and hands it to RaiseAndSetIfChanged for notification.
    /// </summary>
    [Notify]
    public string SmallDescriptionTag
    {
        get;
        set => this.RaiseAndSetIfChanged(ref field, value);
    }

    public string DownloadLink { get; set; }
    public string IsVisible { get; set; }
    public short GlobalShutdown { get; set; }

    public string ImageLink { get; set; }
    public string ExecPath { get; set; }
    public string ProcessName { get; set; }
    public short ActivationRequired { get; set; }


    [Notify]
    public Bitmap Image
    {
        get;
        set => this.RaiseAndSetIfChanged(ref field, value);
    }

    [Notify]
    public bool IsProductInstalled
    {
        get;
        set => this.RaiseAndSetIfChanged(ref field, value);
    }

    [Notify]
    public bool IsUpdateAvailable
    {
        get;
        set => this.RaiseAndSetIfChanged(ref field, value);
    }

    [Notify]
    public bool DisableButtons
    {
        get;
        set => this.RaiseAndSetIfChanged(ref field, value);
    }

    [Notify]
    public bool IsDownloading
    {
        get;
        set => this.RaiseAndSetIfChanged(ref field, value);
    }

    [Notify]
    public bool IsUpdating
    {
        get;
        set => this.RaiseAndSetIfChanged(ref field, value);
    }

    [Notify]
    public bool IsRunning
    {
        get;
        set => this.RaiseAndSetIfChanged(ref field, value);
    }

    [Notify]
    public int DownloadProgress
    {
        get;
        set => this.RaiseAndSetIfChanged(ref field, value);
    }

    [Notify]
    public string DownloadSpeed
    {
        get;
        set => this.RaiseAndSetIfChanged(ref field, value);
    }

    [Notify]
    public string DownloadDiff
    {
        get;
        set => this.RaiseAndSetIfChanged(ref field, value);
    }

    /// <summary>
    /// True only when the raw value is exactly 1; 0, 2 or any other value count as not required.
    /// </summary>
    public bool IsActivationRequired => ActivationRequired == 1;
    public bool IsSupportedOnThePlatform { get; set; }


    /// <summary>
    /// A new product starts as NotActivated until something assigns another result.
    /// </summary>
    [Notify]
    public IsAppActivatedResult IsAppActivated
    {
        get;
        set => this.RaiseAndSetIfChanged(ref field, value);
    } = IsAppActivatedResult.NotActivated;

    [Notify]
    public bool IsAppActivatedBool
    {
        get;
        set => this.RaiseAndSetIfChanged(ref field, value);
    }

    /// <summary>
    /// Starts as an empty list, so callers can add to it without a null check.
    /// </summary>
    public IList<PlatformType> SupportedOs { get; set; } = new List<PlatformType>();
    /// <summary>
    /// Compares with the exact, case-sensitive string "t", so "T", "true" or null all give false.
    /// </summary>
    public bool IsVisibleBool => IsVisible == "t";
}

/// <summary>
/// Activation outcomes stored as int, numbered from NotActivated at 0 through NoNeedToActivate at
/// 4.
/// </summary>
public enum IsAppActivatedResult : int
{
    NotActivated = 0,
    ActivatedParentWithChildren,
    ActivatedParentWithoutChildren,
    ActivatedChild,
    NoNeedToActivate,
};
