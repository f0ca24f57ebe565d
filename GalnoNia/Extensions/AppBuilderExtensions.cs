/*
 * Installs a LoggingServiceWrapper as Avalonia's global log sink, then returns the same builder so
 * startup calls can keep chaining.
 */
using Avalonia;
using Avalonia.Logging;
using GalnoNia.Services;

namespace GalnoNia.Extensions;

public static class AppBuilderExtensions
{
    public static AppBuilder LogToMySink(
        this AppBuilder builder,
        LogEventLevel level = LogEventLevel.Warning,
        params string[] areas)
    {
        Logger.Sink = new LoggingServiceWrapper();

        return builder;
    }
}
