/*
 * Appends timestamped lines to a per-application log file and never lets a logging failure reach
 * the caller. Initialize fixes the file path and minimum level. Each Log method funnels into
 * Write, which drops lines below that level and formats and appends under one lock, so lines from
 * several threads don't interleave. Until Initialize succeeds the path is null and every call
 * returns without writing.
 */
using System;
using System.IO;
using System.Threading;
using GalvoTia.Utilities.Configuration;

namespace GalvoTia.Utilities.Logger
{
    /// <summary>
    /// Writes one line per call into &lt;LogsDirectory&gt;/&lt;appName&gt;.log. Before Initialize, or
    /// when the file can't be written, nothing is written and nothing is thrown.
    /// </summary>
    public static class Logger
    {
        private static readonly object _lock = new object();
        private static string _logFile;
        /// <summary>
        /// Default before Initialize; also what the fileCreationMode overload sets.
        /// </summary>
        private static eLogLevel _level = eLogLevel.LEVEL_All;

        public static void Initialize(string appName, eFileCreationMode fileCreationMode)
        {
            Initialize(appName, eLogLevel.LEVEL_All);
        }

        public static void Initialize(string appName, eLogLevel level)
        {
            try
            {
                string logsDirectory = CurrentLocalMachineSettings.Instance.LocalMachineSettings.LoggerSettings.LogsDirectory;
                // Creates the folder if missing; if this or the settings read throws, the catch
                // leaves _logFile null, so logging stays off.
                Directory.CreateDirectory(logsDirectory);
                lock (_lock)
                {
                    _level = level;
                    _logFile = Path.Combine(logsDirectory, appName + ".log");
                }
            }
            catch
            {
            }
        }

        public static void LogInfo(ClassName className, string format, params object[] args)
        {
            // Info, debug, warning and full lines all share the LogDebug level, so one threshold
            // shows or hides them together; only LogError and LogException pass another.
            Write(eLogLevel.LogDebug, "INFO", className, format, args);
        }

        public static void LogDebug(ClassName className, string format, params object[] args)
        {
            Write(eLogLevel.LogDebug, "DEBUG", className, format, args);
        }

        public static void LogWarning(ClassName className, string format, params object[] args)
        {
            Write(eLogLevel.LogDebug, "WARNING", className, format, args);
        }

        public static void LogFull(ClassName className, string format, params object[] args)
        {
            Write(eLogLevel.LogDebug, "FULL", className, format, args);
        }

        public static void LogError(ClassName className, string format, params object[] args)
        {
            Write(eLogLevel.LogError, "ERROR", className, format, args);
        }

        public static void LogException(ClassName className, eLogLevel level, Exception e)
        {
            Write(level, "EXCEPTION", className, string.Empty, null, e);
        }

        public static void LogException(ClassName className, eLogLevel level, Exception e, string format, params object[] args)
        {
            Write(level, "EXCEPTION", className, format, args, e);
        }

        private static void Write(eLogLevel level, string kind, ClassName className, string format, object[] args, Exception e = null)
        {
            try
            {
                lock (_lock)
                {
                    if (_logFile == null || level < _level)
                        return;

                    // Format runs only when arguments are given, so a message with literal braces
                    // and no arguments is written as is; with mismatched placeholders
                    // string.Format throws and the catch drops the line.
                    string message = args == null || args.Length == 0 ? format : string.Format(format, args);
                    if (e != null)
                        message += " " + e;
                    // Opens, appends and closes the file on each call; a line holds local time to
                    // milliseconds, thread id, kind, class name and message.
                    File.AppendAllText(_logFile, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} {3}: {4}{5}",
                        DateTime.Now, Thread.CurrentThread.ManagedThreadId, kind, className, message, Environment.NewLine));
                }
            }
            catch
            {
            }
        }
    }
}
