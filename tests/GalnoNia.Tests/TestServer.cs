using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Threading;
using GalnoNia.Backend.Utils;
using Prism.Ioc;
using GalnoNia.Tests;
using Xunit;

[assembly: Avalonia.Headless.AvaloniaTestApplication(typeof(TestServer))]
// One App for the whole run (the default makes a new App and dispatcher per test, while the program's
// background work and static state outlive it).
[assembly: Avalonia.Headless.AvaloniaTestIsolation(Avalonia.Headless.AvaloniaTestIsolationLevel.PerAssembly)]
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GalnoNia.Tests;

/// <summary>
/// Runs the server stand-in on a free loopback port over a copy of its data, points the program at
/// it and at a temporary settings folder before any of its code reads them, and starts the program's
/// own App headless.
/// </summary>
public static class TestServer
{
    public static string Root { get; private set; }
    public static string Data { get; private set; }
    public static string Url { get; private set; }
    /// <summary>The run's temporary folder, removed when the run ends.</summary>
    public static string Temp { get; private set; }
    private static Process _server;

    [ModuleInitializer]
    internal static void Start()
    {
        Root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(Root, "GalnoNia.sln")))
            Root = Path.GetDirectoryName(Root);
        var temp = Temp = Directory.CreateTempSubdirectory("galnonia-tests").FullName;
        Data = Path.Combine(temp, "ServerData");
        CopyFolder(Path.Combine(Root, "stubs/ApiServer/Data"), Data);

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = $"http://127.0.0.1:{port}";

        Environment.SetEnvironmentVariable("GALNONIA_API_URL", Url + "/api");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(temp, "config"));
        Directory.CreateDirectory(Path.Combine(temp, "config"));
        // App.Initialize makes the Linux install folder the current directory.
        Directory.CreateDirectory("/usr/share/softhub");

        var dll = Directory.GetFiles(Path.Combine(Root, "stubs/ApiServer/bin"), "ApiServer.dll", SearchOption.AllDirectories)
            .OrderByDescending(File.GetLastWriteTimeUtc).First();
        var start = new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {Url}") { RedirectStandardOutput = true };
        start.Environment["GALNONIA_SERVER_DATA"] = Data;
        _server = Process.Start(start);
        _server.OutputDataReceived += (_, e) => { if (e.Data != null) Output.Enqueue(e.Data); };
        _server.BeginOutputReadLine();
        AppDomain.CurrentDomain.ProcessExit += (_, _) =>
        {
            _server.Kill(true);
            Directory.Delete(temp, true);
        };

        using var http = new HttpClient();
        for (var i = 0; i < 200; i++)
        {
            try { if (http.GetAsync(Url + "/api/helpers/checkInternetConnection").Result.IsSuccessStatusCode) return; }
            catch (Exception) { Thread.Sleep(100); }
        }
        throw new InvalidOperationException("The server stand-in did not start");
    }

    /// <summary>What the server printed (e-mail codes, usage logs), in order; filled from the reader thread.</summary>
    public static ConcurrentQueue<string> Output { get; } = new();

    /// <summary>The usage logs the server printed so far ("[log] key=value, ...", without the prefix).</summary>
    public static IEnumerable<string> Logs => Output.Where(l => l.StartsWith("[log] ")).Select(l => l["[log] ".Length..]);

    /// <summary>
    /// The last e-mail code the server printed for login ("[mail] verification code for login: code"). The
    /// line of a request of its own marks when every line printed before has been read.
    /// </summary>
    public static async Task<string> LastCodeAsync(string login)
    {
        var mark = "/api/pages/" + Guid.NewGuid().ToString("N");
        using (var http = new HttpClient())
            await http.GetAsync(Url + mark);
        var clock = Stopwatch.StartNew();
        while (!Output.Contains($"[http] GET {mark} -> 200") && clock.Elapsed.TotalSeconds < 10)
            await Task.Delay(10);

        var prefix = $"[mail] verification code for {login}: ";
        return Output.LastOrDefault(l => l.StartsWith(prefix))?[prefix.Length..];
    }

    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>()
        .UseSkia()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });

    private static void CopyFolder(string from, string to)
    {
        foreach (var dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
            Directory.CreateDirectory(dir.Replace(from, to));
        Directory.CreateDirectory(to);
        foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            File.Copy(file, file.Replace(from, to), true);
    }
}

/// <summary>
/// The program's own App of this run (one for the whole run) and its container, with the backend
/// started as the loading window starts it.
/// </summary>
public static class TestApp
{
    private static Task _started;

    public static IContainerProvider Container => ((App)Application.Current).Container;

    public static T Resolve<T>() => Container.Resolve<T>();

    /// <summary>What the loading window runs at start (RegistrationHelper.InitBackendServices), once.</summary>
    public static Task StartAsync() => _started ??= RegistrationHelper.InitBackendServices(Container);

    /// <summary>Pumps the UI thread until the condition holds or the time is up.</summary>
    public static async Task<bool> Until(Func<bool> condition, int seconds = 20)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds)
                return false;
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(20);
        }
        return true;
    }

    /// <summary>A new empty folder under the run's temporary folder.</summary>
    public static string NewFolder() => Directory.CreateDirectory(Path.Combine(TestServer.Temp, Guid.NewGuid().ToString("N"))).FullName;

    /// <summary>Runs show and returns the dialog window it opens.</summary>
    public static async Task<Window> OpenDialog(Action show)
    {
        Window opened = null;
        using (Window.WindowOpenedEvent.AddClassHandler<Window>((w, _) => opened ??= w))
        {
            show();
            Assert.True(await Until(() => opened != null, 15), "Timed out waiting for a dialog window");
        }
        return opened;
    }

    /// <summary>Runs show and returns the view model of the dialog it opens, which must be a T.</summary>
    public static async Task<T> OpenDialog<T>(Action show) => ViewModelOf<T>(await OpenDialog(show));

    public static T ViewModelOf<T>(Window dialog) => Assert.IsType<T>(((Control)dialog.Content!).DataContext);
}
