using log4net;
using System;
using System.Configuration;

// log4net reads its setup from the program's .config file.
[assembly: log4net.Config.XmlConfigurator(Watch = true)]

namespace Mireno.Common
{
    public class LogHelper
    {        
        /// <summary>
        /// One shared logger named "MIRENOLog", resolved once in the static constructor.
        /// </summary>
        private static readonly ILog _debugLogger;
        private static bool IsLogEnabled;

        private static ILog GetLogger(string logName)
        {
            return LogManager.GetLogger(logName);
        }

        /// <summary>
        /// Reads IsLogEnabled once per app domain; a config change after first use has no effect
        /// until restart. A missing or empty value turns logging off, and a value Convert.ToBoolean
        /// cannot parse throws, so the type fails to initialize.
        /// </summary>
        static LogHelper()
        {
            _debugLogger = GetLogger("MIRENOLog");
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["IsLogEnabled"]))
            {
                IsLogEnabled = Convert.ToBoolean(ConfigurationManager.AppSettings["IsLogEnabled"]);
            }
            else
            {
                IsLogEnabled = false;
            }
        }

        public static void WriteDebugLog(string message)
        {
            // The message is logged as it is, braces included.
            if (IsLogEnabled)
                _debugLogger.Debug(message);
        }
    }
}
