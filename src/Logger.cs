/*
 * Holds one shared log4net logger, which is configured when InitLogger runs.
 */
using log4net;
using log4net.Config;
using log4net.Appender;

namespace Updater
{
    public static class Logger
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Logger));

        public static ILog Log
        {
            get { return log; }
        }

        public static void InitLogger()
        {
            // Loads the log4net settings from the application configuration file.
            XmlConfigurator.Configure();
        }
    }
}
