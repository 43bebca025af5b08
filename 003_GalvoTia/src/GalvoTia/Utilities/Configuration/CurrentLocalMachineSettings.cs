/*
 * Gives machine-wide paths and server addresses from the LocalMachine registry, falling back to
 * defaults. One shared CurrentLocalMachineSettings owns a LocalMachineSettings, which owns a
 * LoggerSettings. Each property calls Read on every access, so nothing is cached and a registry
 * change shows on the next read.
 */
using System;
using System.IO;
using GalvoTia.Utilities.Other;

namespace GalvoTia.Utilities.Configuration
{
    /// <summary>
    /// The machine's settings, read from the LocalMachine registry under Software\GalvoTia\ each
    /// time they are asked for.
    /// </summary>
    public class CurrentLocalMachineSettings
    {
        private static CurrentLocalMachineSettings instance;
        private readonly LocalMachineSettings _localMachineSettings = new LocalMachineSettings();

        private CurrentLocalMachineSettings()
        {
        }

        public static CurrentLocalMachineSettings Instance
        {
            get
            {
                // Double-checked: the unlocked test skips the lock once the instance exists, and
                // the recheck inside the lock keeps two threads that both saw null from each
                // building one.
                if (instance==null)
                {
                    lock (typeof (CurrentLocalMachineSettings))
                    {
                        if (instance==null)
                        {
                            instance = new CurrentLocalMachineSettings();
                        }
                    }
                }
                return instance;
            }
        }

        public LocalMachineSettings LocalMachineSettings
        {
            get { return _localMachineSettings; }
        }

        internal static string Read(string valueName, string defaultValue)
        {
            string result = RegistryManager.Instance.GetValue(RegistryManager.eCategory.LocalMachine,
                RegistryManager.REGISTRY_PATH_SOFTWARE_GALVOTIA, valueName) as string;
            // The as cast turns a non-string value into null, so a non-string, null or empty value
            // all give defaultValue; an empty bin_path thus still yields the program folder.
            return string.IsNullOrEmpty(result) ? defaultValue : result;
        }
    }

    public class LocalMachineSettings
    {
        private readonly LoggerSettings _loggerSettings = new LoggerSettings();

        /// <summary>
        /// The program's folder, unless bin_path names another.
        /// </summary>
        public string BinPath
        {
            get { return CurrentLocalMachineSettings.Read("bin_path", AppDomain.CurrentDomain.BaseDirectory); }
        }

        public string ResourcesRelPath
        {
            get { return CurrentLocalMachineSettings.Read("resources_rel_path", "Resources"); }
        }

        public string CrashDumpsPath
        {
            // The default builds on BinPath, so it follows a bin_path override: with bin_path set
            // to D:\App it is D:\App\CrashDumps.
            get { return CurrentLocalMachineSettings.Read("crash_dumps_path", Path.Combine(BinPath, "CrashDumps")); }
        }

        public string TBServerURL
        {
            // No default, so null when the value is not set.
            get { return CurrentLocalMachineSettings.Read("tb_server_url", null); }
        }

        public string UFBServerURL
        {
            get { return CurrentLocalMachineSettings.Read("ufb_server_url", null); }
        }

        public LoggerSettings LoggerSettings
        {
            get { return _loggerSettings; }
        }
    }

    public class LoggerSettings
    {
        public string LogsDirectory
        {
            get
            {
                // Reaches BinPath through the shared instance; with no logs_directory value the
                // logs go to a Logs folder under BinPath.
                return CurrentLocalMachineSettings.Read("logs_directory",
                    Path.Combine(CurrentLocalMachineSettings.Instance.LocalMachineSettings.BinPath, "Logs"));
            }
        }
    }
}
