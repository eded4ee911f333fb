using System;
using UtilsLogger = TORDABEX.Utils.Logger;

namespace TORDABEX.Galaxy.Common
{
    public static class LoggerDefinitions
    {
        /// <summary>The part of the panel link that writes a log line.</summary>
        public enum LogSources
        {
            CommModules,
            Communication,
            DashboardService,
            EthernetProcess,
            GALAXY,
            GalaxyMainPlugin,
            GalaxyMainPluginItem,
            GalaxyPluginManager,
            ListenerModules,
            MessageProcessor,
            MessageSending,
            ModuleCommunication,
            ModuleCommunicationSocket,
        }
    }

    /// <summary>
    /// The panel link's log by source: handed on to the Utils Logger (log4net, host log, event log)
    /// with the source in front of each message.
    /// </summary>
    public static class Logger
    {
        public static void LogDebug(LoggerDefinitions.LogSources source, string message)
        {
            UtilsLogger.LogDebug(typeof(Logger), source + " - " + message);
        }

        public static void LogInfo(LoggerDefinitions.LogSources source, string message)
        {
            UtilsLogger.LogInfo(typeof(Logger), source + " - " + message);
        }

        public static void LogError(LoggerDefinitions.LogSources source, string message)
        {
            UtilsLogger.LogError(typeof(Logger), source + " - " + message);
        }

        public static void LogException(LoggerDefinitions.LogSources source, Exception ex)
        {
            LogException(source, ex.Message, ex);
        }

        public static void LogException(LoggerDefinitions.LogSources source, string message, Exception ex)
        {
            UtilsLogger.LogException(typeof(Logger), source + " - " + message, ex);
        }
    }
}
