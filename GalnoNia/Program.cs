using Avalonia;
using GalnoNia.Extensions;

namespace GalnoNia;

/// <summary>
/// Logging goes through LogToMySink from GalnoNia.Extensions.
/// </summary>
public static class Program
{
    /// <summary>
    /// Windows needs an STA thread for OLE-based features such as the clipboard and drag and drop.
    /// </summary>
    [STAThread]
    public static void Main(string[] args) => BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);

    // Also used by the visual designer.
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>()
        .UsePlatformDetect()
        .LogToMySink();
}
