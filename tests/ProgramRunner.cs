using System;
using System.Diagnostics;
using System.IO;
using NUnit.Framework;

namespace GalvoTia.Tests
{
    /// <summary>
    /// Runs a built program from the build folder under Mono, as a user would from the README.
    /// </summary>
    public static class ProgramRunner
    {
        public static string BuildDirectory
        {
            get { return Path.GetDirectoryName(typeof(ProgramRunner).Assembly.Location); }
        }

        /// <summary>
        /// Starts "mono exeName arguments" and returns it; the caller waits for it or kills it.
        /// </summary>
        public static Process Start(string exeName, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(BuildDirectory, exeName) + "\" " + arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            return Process.Start(info);
        }

        /// <summary>
        /// Runs the program to its end and returns what it printed.
        /// </summary>
        public static string Run(string exeName, string arguments)
        {
            using (Process process = Start(exeName, arguments))
            {
                string output = process.StandardOutput.ReadToEnd();
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                    Assert.Fail(exeName + " did not exit");
                }
                return output;
            }
        }
    }
}
