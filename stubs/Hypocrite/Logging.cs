// Stands in for Hypocrite's logging: ILoggingService and a log4net-backed implementation.
using Hypocrite.Core.Logging.Interfaces;
using log4net;
using log4net.Appender;
using log4net.Layout;

namespace Hypocrite.Core.Logging.Interfaces
{
    public interface ILoggingService
    {
        void Info(string message);

        void Warn(string message, Exception e = null);

        void Error(string message, Exception e = null);
    }
}

namespace Hypocrite.Core.Logging.Services
{
    /// <summary>Writes to the given file through log4net (a file appender set up in code).</summary>
    public class Log4netLoggingService : ILoggingService
    {
        private readonly ILog _log;

        public Log4netLoggingService(string path)
        {
            var repository = LogManager.CreateRepository($"log-{Guid.NewGuid():N}");
            var layout = new PatternLayout("%date [%thread] %-5level %message%newline%exception");
            layout.ActivateOptions();
            var appender = new FileAppender
            {
                File = path,
                AppendToFile = true,
                Layout = layout,
                LockingModel = new FileAppender.MinimalLock()
            };
            appender.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(repository, appender);
            _log = LogManager.GetLogger(repository.Name, "App");
        }

        public void Info(string message) => _log.Info(message);

        public void Warn(string message, Exception e = null) => _log.Warn(message, e);

        public void Error(string message, Exception e = null) => _log.Error(message, e);
    }
}
