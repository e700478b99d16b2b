// Stand-in for the hub SDK (Intel.Unite.Common), which no registry serves here: the hub's log,
// with only the members that AldeLor uses.
using System;

namespace Intel.Unite.Common.Logging
{
    /// <summary>
    /// How much a log line matters.
    /// </summary>
    public enum LogLevel
    {
        Debug
    }

    /// <summary>
    /// Writes a module's lines to the hub's log.
    /// </summary>
    public interface ILogManager
    {
        void LogMessage(Guid moduleId, LogLevel level, string moduleName, string message);
        void LogException(Guid moduleId, string moduleName, string message, Exception exception);
    }
}
