using System.Text.RegularExpressions;
using Avalonia;
using Avalonia.Logging;
using Hypocrite.Core.Logging.Interfaces;
using GalnoNia.Extensions;

namespace GalnoNia.Services
{
    /// <summary>
    /// Avalonia log sink that hands warnings and errors to the app's logging service. Events
    /// raised before the application and its container exist are dropped.
    /// </summary>
    public class LoggingServiceWrapper : ILogSink
    {
        public bool IsEnabled(LogEventLevel level, string area) => level >= LogEventLevel.Warning;

        public void Log(LogEventLevel level, string area, object source, string messageTemplate)
        {
            Log(level, area, source, messageTemplate, Array.Empty<object>());
        }

        public void Log(LogEventLevel level, string area, object source, string messageTemplate, params object[] propertyValues)
        {
            if (!IsEnabled(level, area))
                return;

            ILoggingService loggingService;
            try
            {
                loggingService = Application.Current?.Resolve<ILoggingService>();
            }
            catch (Exception)
            {
                // The container is not ready yet.
                return;
            }

            if (loggingService == null)
                return;

            // Fills the "{Name}" holes of the template with the values in their order.
            var index = 0;
            var message = Regex.Replace(messageTemplate ?? "", @"\{[^}]*\}",
                m => propertyValues != null && index < propertyValues.Length ? $"{propertyValues[index++]}" : m.Value);
            message = $"[Avalonia:{area}] {message} (source: {source})";

            if (level >= LogEventLevel.Error)
                loggingService.Error(message);
            else
                loggingService.Warn(message);
        }
    }
}
