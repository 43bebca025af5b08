/*
 * Waits for a process, given by its PID, to exit and then launches an executable, or, once a time
 * limit passes, has the Windows Restart Manager force-close and restart a named process. Main
 * reads the command line into static fields, opens a Restart Manager session and registers the
 * first running process with the given name. It then starts a timer and idles until the shared
 * _running flag goes false. Each tick, on a thread-pool thread, checks the PID and the elapsed
 * time, and either outcome clears the flag. The session in _rmSession must be set up before the
 * first tick uses it.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using GalvoTia.Utilities.Logger;
using GalvoTia.Utilities.Other;

namespace GalvoTia.Spawner4Vista
{
    public class Spawner4Vista
    {
        /// <summary>
        /// Action flags for RmShutdown. Only RmForceShutdown is passed here, which makes Restart
        /// Manager close registered applications even if they do not respond to the shutdown
        /// request.
        /// </summary>
        [Flags]
        enum RM_SHUTDOWN_TYPE : uint
        {
            RmForceShutdown = 0x1,
            RmShutdownOnlyRegistered = 0x10
        }


        /// <summary>
        /// Progress callback signature for RmShutdown and RmRestart, given the percent complete.
        /// Both calls here pass null, so no progress is reported.
        /// </summary>
        private delegate void RM_WRITE_STATUS_CALLBACK(uint nPercentComplete);
        [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto)]
        static extern int RmStartSession(out IntPtr pSessionHandle, int dwSessionFlags, StringBuilder strSessionKey);

        [DllImport("rstrtmgr.dll")]
        static extern int RmEndSession(IntPtr pSessionHandle);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto)]
        static extern int RmRegisterResources(IntPtr pSessionHandle,
                   uint nFiles,
                   string[] rgsFilenames,
                   uint nApplications,
                   RM_UNIQUE_PROCESS[] rgApplications,
                   uint nServices,
                   string[] rgsServiceNames);

        [DllImport("rstrtmgr.dll")]
        static extern int RmShutdown(IntPtr pSessionHandle,
                                     RM_SHUTDOWN_TYPE lActionFlags,
                                     RM_WRITE_STATUS_CALLBACK fnStatus);

        [DllImport("rstrtmgr.dll")]
        static extern int RmRestart(IntPtr pSessionHandle,
                                    int dwRestartFlags,
                                    RM_WRITE_STATUS_CALLBACK fnStatus);

        [DllImport("kernel32.dll")]
        static extern bool GetProcessTimes(IntPtr hProcess,
                    out System.Runtime.InteropServices.FILETIME lpCreationTime,
                    out System.Runtime.InteropServices.FILETIME lpExitTime,
                    out System.Runtime.InteropServices.FILETIME lpKernelTime,
                    out System.Runtime.InteropServices.FILETIME lpUserTime);

        private static readonly
            ClassName _className = new ClassName("Spawner4XP.Spawner4XP");

        /// <summary>
        /// Values from the command line, in argument order: executable to launch, PID to watch,
        /// tick period in milliseconds, time limit in minutes, and process name to register. The
        /// last three keep these defaults when omitted.
        /// </summary>
        private static string _exePath = string.Empty;
        private static string _processToRestart = "GalvoTiaConnectorForOutlook";
        private static int _pid = 0;
        private static int _interval = 2000;
        /// <summary>
        /// Compared against TotalMinutes, so the default 300 means five hours.
        /// </summary>
        private static int _maxTime2Wait = 300;
        /// <summary>
        /// Shared between Main's polling loop and the timer callback. Clearing it stops further
        /// tick work and lets Main return.
        /// </summary>
        private static bool _running = true;
        private static IntPtr _rmSession;
        /// <summary>
        /// Held in a static field so the timer stays referenced while Main sleeps.
        /// </summary>
        private static Timer _timer;
        private static DateTime _startTime;


        /// <summary>
        /// Builds the array Restart Manager takes, always of length one. It holds the first process
        /// with the given name, identified by its PID plus creation time, so a later process
        /// reusing the PID is not mistaken for it. If none matches, the element keeps its default,
        /// with id zero and a zero start time.
        /// </summary>
        private static RM_UNIQUE_PROCESS[] GetProcesses(string name)
        {
            RM_UNIQUE_PROCESS[] processes = new RM_UNIQUE_PROCESS[1];

            Process[] processesByName
                = Process.GetProcessesByName(name);
            foreach (Process p in processesByName)
            {
                // store the pid and StartTime for restart manager
                RM_UNIQUE_PROCESS process = new RM_UNIQUE_PROCESS();
                process.dwProcessId = p.Id;

                FILETIME processCreationTime;
                FILETIME processExitTime;
                FILETIME kernelTime;
                FILETIME userTime;

                // The creation time from GetProcessTimes is the start time Restart Manager
                // expects. The return value is not checked.
                GetProcessTimes(p.Handle, out processCreationTime, out processExitTime,
                    out kernelTime, out userTime);

                process.ProcessStartTime = processCreationTime;
                processes[0] = process;
                // Only the first match is kept, because the array has room for one.
                break;
            }

            return processes;
        }
        /// <summary>
        /// Up Restart Manager
        /// </summary>
        public static void InitializeRestartManager(string processName)
        {
            // RmStartSession writes the new session's key, 32 characters, into this buffer.
            StringBuilder sessionKey = new StringBuilder(33);

            // On success the handle goes into _rmSession, where OnTimerEvent later uses it for
            // shutdown, restart and ending the session. A nonzero result is only logged, and the
            // code carries on.
            int res = RmStartSession(out _rmSession, 0, sessionKey);
            Logger.LogInfo(_className, "After RmStartSession res = {0}", res);
            if (res == 0)
                Console.WriteLine("Restart Manager session created with ID {0}", sessionKey);

            // add some resources to restart. In this case an application.
            RM_UNIQUE_PROCESS[] processes = GetProcesses(processName);

            // Registers only applications, no files or services, so the session acts on just the
            // process found above.
            res = RmRegisterResources(_rmSession, 0, null, (uint)processes.Length,
                processes, 0, null);
            Logger.LogInfo(_className, "After RmRegisterResources res = {0}", res);
            if (res == 0)
                Console.WriteLine("Successfully registered resources.");
        }

        static public void Main(string[] args)
        {
            try
            {
                Logger.Initialize("Spawner4Vista", eLogLevel.LEVEL_All);
                // At least the executable path and the PID are required. int.Parse throws on a
                // non-numeric PID, interval or time limit, and the catch below rethrows it.
                if (args.Length < 2)
                {
                    Logger.LogError(_className, "Command line argument is less than 2! Stopping process..");
                    return;
                }

                _exePath = args[0];
                Logger.LogInfo(_className, "args = {0}", _exePath);
                _pid = int.Parse(args[1]);
                Logger.LogInfo(_className, "args = {0}", _pid);
                // Optional arguments are positional, so a process name can only be given after an
                // interval and a time limit.
                if (args.Length > 2)
                {
                    _interval = int.Parse(args[2]);
                    Logger.LogInfo(_className, "args = {0}", _interval);
                    if (args.Length > 3)
                    {
                        _maxTime2Wait = int.Parse(args[3]);
                        Logger.LogInfo(_className, "args = {0}", _maxTime2Wait);
                        if (args.Length > 4)
                        {
                            _processToRestart = args[4];
                            Logger.LogInfo(_className, "args = {0}", _processToRestart);
                        }
                    }
                }

                InitializeRestartManager(_processToRestart);
                _startTime = DateTime.Now;
                // Due time zero makes the first tick run at once, then every _interval
                // milliseconds. For example, arguments "app.exe 1234 5000 10" check every 5
                // seconds and force the restart after 10 minutes.
                _timer = new Timer(OnTimerEvent, null, 0, _interval);
                // Main only polls the flag, so the program can outlive the last tick by up to a
                // second.
                while (_running)
                    Thread.Sleep(1000);

            }
            catch (Exception)
            {
                throw;
            }
        }

        private static void OnTimerEvent(object state)
        {
            try
            {
                // The timer keeps firing until Main sees the flag, so a tick after the job is done
                // does nothing.
                if (!_running)
                    return;
                // When the watched PID is gone, the executable is launched with no arguments and
                // the flag is cleared. The time-limit check below still runs in the same tick.
                if (!ProcessUtils.IsProcessRunningByPID(_pid))
                {
                    Logger.LogInfo(_className, "Starting the connector!");
                    ProcessUtils.StartProcess(_exePath, "");
                    _running = false;
                }

                // check if the MaxTime has passed
                if ((DateTime.Now - _startTime).TotalMinutes >= _maxTime2Wait)
                {
                    Logger.LogInfo(_className, "Starting the restart..");
                    // RmRestart is attempted only when the forced shutdown succeeded. The session
                    // is ended either way, and the flag is cleared so no later tick reaches the
                    // ended session.
                    int res = RmShutdown(_rmSession, RM_SHUTDOWN_TYPE.RmForceShutdown, null);
                    Logger.LogInfo(_className, "After RmShutdown res = {0}", res);
                    if (res == 0)
                    {
                        res = RmRestart(_rmSession, 0, null);
                        Logger.LogInfo(_className, "After RmRestart res = {0}", res);
                    }

                    res = RmEndSession(_rmSession);
                    Logger.LogInfo(_className, "After RmEndSession res = {0}", res);
                    if (res == 0)
                        Console.WriteLine("Successfully Ended session.");

                    _running = false;
                }

            }
            catch (Exception e)
            {
                // Errors in a tick are logged and swallowed, so the timer keeps firing and the
                // next tick tries again.
                Logger.LogException(_className, eLogLevel.ERROR, e);
            }
        }

        /// <summary>
        /// Matches the native RM_UNIQUE_PROCESS layout: a process id followed by its creation
        /// FILETIME, which together name one specific process instance.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct RM_UNIQUE_PROCESS
        {
            public int dwProcessId;
            public FILETIME ProcessStartTime;
        }

    }
}
