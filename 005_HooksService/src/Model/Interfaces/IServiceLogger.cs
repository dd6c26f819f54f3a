using System;

namespace HooksService.Model.Interfaces
{
    /// <summary>
    /// Contract for ServiceLogger methosd to be able to call its methods.
    /// </summary>
    public interface IServiceLogger
    {
        /// <summary>
        /// Sets the threshold level for the messages this logger writes.
        /// </summary>
        void SetLogLevel(LogLevel level);
        void LogInfo(string message);
        void LogWarning(string message);
        void LogException(Exception ex, string prefix = null);
        void LogError(string message);
    }

    /// <summary>
    /// Logger level option.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Members are ordered by severity, with None placed last.
        /// </summary>
        Info,
        Warning,
        Exception,
        Error,
        None
    }
}
