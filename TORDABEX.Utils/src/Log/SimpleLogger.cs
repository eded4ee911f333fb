/*
 * Filters the log entries of one source type by a minimum level and hands those that pass to
 * Logger's static methods, with the source attached.
 */
using System;

namespace TORDABEX.Utils.Log
{
    /// <summary>
    /// Logger of one source: writes through Logger the entries at or above its minimum level.
    /// </summary>
    public class SimpleLogger
    {
        /// <summary>
        /// Passed to Logger with every entry as the entry's source.
        /// </summary>
        private readonly Type m_source;
        private readonly LogLevel m_minimumLevel;

        /// <summary>
        /// The minimum defaults to Debug, the lowest level this class checks against.
        /// </summary>
        public SimpleLogger(Type source, LogLevel minimumLevel = LogLevel.Debug)
        {
            m_source = source;
            m_minimumLevel = minimumLevel;
        }

        public void Debug(string message)
        {
            // An entry passes when the minimum is at or below the entry's level in LogLevel's
            // order.
            if (m_minimumLevel <= LogLevel.Debug) Logger.LogDebug(m_source, message);
        }

        public void Info(string message)
        {
            if (m_minimumLevel <= LogLevel.Info) Logger.LogInfo(m_source, message);
        }

        public void Error(string message)
        {
            if (m_minimumLevel <= LogLevel.Error) Logger.LogError(m_source, message);
        }

        public void Fatal(string message)
        {
            // Fatal entries skip the level check and are written at any minimum.
            Logger.LogFatal(m_source, message);
        }
    }
}
