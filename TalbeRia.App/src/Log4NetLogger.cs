/*
 * Adapts Prism's ILoggerFacade to log4net, writing each message to a main logger and also to
 * "HttpLogger" when error reporting is enabled in the settings. The constructor configures log4net
 * with the default logs folder. Unity later calls the three [Dependency] setters through BuildUp,
 * which repoint the log file, read the current settings and subscribe to the settings updates that
 * switch the second logger on or off.
 */
namespace TalbeRia.App
{
    using TalbeRia.Infrastructure;
    using TalbeRia.Infrastructure.Events;
    using TalbeRia.Infrastructure.Model;
    using log4net;
    using log4net.Config;
    using Unity;
    using Prism.Events;
    using Prism.Logging;
    using System;
    using System.IO;

    public class Log4NetLogger : ILoggerFacade
    {
        private readonly ILog log;
        private readonly ILog httpLogger;
        /// <summary>
        /// Stays false until settings arrive through the AppSettingsService setter or
        /// ApplicationSettingsUpdatedEvent.
        /// </summary>
        private bool _IsErrorReportingEnabled = false;

        public Log4NetLogger(bool verbose)
        {
            // The property is set before XmlConfigurator.Configure, so a configuration that refers
            // to LogsFileName picks up this path.
            log4net.GlobalContext.Properties["LogsFileName"] = Path.Combine(ApplicationDirectories.DefaultLogs, "wpfLog.txt");
            XmlConfigurator.Configure();

            // The verbose flag only chooses which configured logger name is used.
            string loggerName = verbose ? "VerboseLogger" : "RootLogger";
            this.log = LogManager.GetLogger(loggerName);
            this.httpLogger = LogManager.GetLogger("HttpLogger");
        }

        [Dependency]
        public IAppSettingsService AppSettingsService
        {
            set
            {
                if (value != null)
                {
                    OnApplicationSettingsUpdated(value.GetSettings());
                }
            }
        }

        [Dependency]
        public IEventAggregator EventAggregator
        {
            set
            {
                if (value != null)
                {
                    value.GetEvent<ApplicationSettingsUpdatedEvent>().Subscribe(OnApplicationSettingsUpdated);
                }
            }
        }

        [Dependency]
        public ApplicationDirectories ApplicationDirectories
        {
            set
            {
                log4net.GlobalContext.Properties["LogsFileName"] = Path.Combine(value.Logs, "wpfLog.txt");
                XmlConfigurator.Configure();
            }
        }

        private void OnApplicationSettingsUpdated(IApplicationSettings payload)
        {
            // A null payload falls back to ApplicationSettings.Default.
            _IsErrorReportingEnabled = payload != null ? payload.IsErrorReportingEnabled : ApplicationSettings.Default.IsErrorReportingEnabled;
        }

        public void Log(string message, Category category, Priority priority)
        {
            LogMessage(this.log, category, message);

            if (_IsErrorReportingEnabled)
            {
                LogMessage(this.httpLogger, category, message);
            }
        }

        private static void LogMessage(ILog log, Category category, string message)
        {
            // Category.Exception maps to log4net Error. Categories not listed here write nothing,
            // and the priority argument never reaches log4net.
            switch (category)
            {
                case Category.Debug:
                    log.Debug(message);
                    break;
                case Category.Exception:
                    log.Error(message);
                    break;
                case Category.Warn:
                    log.Warn(message);
                    break;
                case Category.Info:
                    log.Info(message);
                    break;
            }
        }
    }
}
