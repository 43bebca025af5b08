using System;
using System.Diagnostics;

namespace GalvoTia.Utilities.Other
{
    public class ProcessUtils
    {
        /// <summary>
        /// True while a process with that id exists.
        /// </summary>
        public static bool IsProcessRunningByPID(int pid)
        {
            try
            {
                return !Process.GetProcessById(pid).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Starts the program at path without waiting for it. Under Mono a managed .exe is run
        /// through mono; any other file must be executable.
        /// </summary>
        public static void StartProcess(string path, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(path, arguments);
            info.UseShellExecute = false;
            Process.Start(info);
        }

        /// <summary>
        /// Kills the process with that id; throws ArgumentException when there is none.
        /// </summary>
        public static void KillProcessByPID(int pid)
        {
            Process.GetProcessById(pid).Kill();
        }
    }
}
