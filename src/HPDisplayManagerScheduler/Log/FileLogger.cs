using System;
using System.Diagnostics.Tracing;
using System.IO;

namespace IXVEVO.Displays.Log
{
    /// <summary>
    /// Class FileLogger, one line a message in a log file.
    /// </summary>
    public class FileLogger : ILogger
    {
        /// <summary>
        /// The log file
        /// </summary>
        private readonly string file;

        /// <summary>
        /// The highest level written, LogAlways for all
        /// </summary>
        private readonly EventLevel verbosity;

        /// <summary>
        /// Creates the folder where it is missing; clearLog starts the file empty.
        /// </summary>
        public FileLogger(string path, string fileName, EventLevel verbosity, bool clearLog)
        {
            Directory.CreateDirectory(path);
            file = Path.Combine(path, fileName);
            this.verbosity = verbosity;
            if (clearLog)
            {
                // Without clearLog, lines from earlier runs stay in the file.
                File.WriteAllText(file, string.Empty);
            }
        }

        /// <summary>
        /// Appends the message where its level passes the verbosity.
        /// </summary>
        public void WriteLog(EventLevel level, string message)
        {
            // EventLevel grows with detail (Critical 1 to Verbose 5), so lower or equal passes.
            // LogAlways is 0, and without its own check it would pass only LogAlways messages.
            if (verbosity == EventLevel.LogAlways || level <= verbosity)
            {
                // Each call opens, appends and closes the file. Time is local, to the millisecond.
                File.AppendAllText(file, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}{Environment.NewLine}");
            }
        }

        /// <summary>
        /// Writes the exception at Error.
        /// </summary>
        public void LogException(Exception exception)
        {
            WriteLog(EventLevel.Error, exception.ToString());
        }
    }
}
