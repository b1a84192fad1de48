using System;
using System.Diagnostics.Tracing;

namespace IXVEVO.Displays.Log
{
    /// <summary>
    /// Interface ILogger
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Writes the message at the level.
        /// </summary>
        void WriteLog(EventLevel level, string message);

        /// <summary>
        /// Writes the exception at Error.
        /// </summary>
        void LogException(Exception exception);
    }
}
