/*
 * Waits for a process, identified by PID, to end and then launches an executable. Main reads the
 * path, the PID, an optional tick interval in milliseconds and an optional wait limit in minutes,
 * then starts a timer and sleeps until the shared running flag clears. Each tick either starts the
 * executable once the PID is gone, or kills that process once the wait limit has passed.
 */
namespace GalvoTia.Spawner4XP
{
    using System;
    using GalvoTia.Utilities.Logger;
    using GalvoTia.Utilities.Other;

    public class Spawner4Xp
    {
        private static readonly ClassName _className = new ClassName("Spawner4XP.Spawner4XP");
        static System.Threading.Timer _timer;
        static string _exePath = string.Empty;
        static int _pid = 0;
        static int _interval = 2000;
        /// <summary>
        /// Minutes, compared against TotalMinutes, so the default 300 allows five hours.
        /// </summary>
        static int _maxTime2Wait = 300;
        static DateTime _startTime;
        static bool _running = true;

        public static void Main(string[] args)
        {
            try
            {
                Logger.Initialize("Spawner4XP", eLogLevel.LEVEL_All);

                if (args.Length < 2)
                {
                    Logger.LogError(_className, "Command line argument is less than 2! Stopping process..");
                    return;
                }

                _exePath = args[0];
                // A non-numeric PID makes int.Parse throw, and the exception leaves Main.
                _pid = int.Parse(args[1]);

                if (args.Length > 2)
                {
                    _interval = int.Parse(args[2]);
                    if (args.Length > 3)
                        _maxTime2Wait = int.Parse(args[3]);
                }

                // The first tick fires immediately, so _startTime is set before the timer.
                _startTime = DateTime.Now;
                _timer = new System.Threading.Timer(OnTimerEvent, null, 0, _interval);
                // The flag is checked once per second, so the process may exit up to a second
                // after the launch.
                while (_running)
                    System.Threading.Thread.Sleep(1000);
            }
            catch (Exception)
            {
                throw;
            }
        }

        static void OnTimerEvent(object state)
        {
            try
            {
                // The timer keeps firing until Main sees the flag, so a tick after the job is done
                // does nothing.
                if (!_running)
                    return;
                if (!ProcessUtils.IsProcessRunningByPID(_pid))
                {
                    Logger.LogInfo(_className, "Starting the connector!");
                    ProcessUtils.StartProcess(_exePath, "");
                    _running = false;
                }
                else if ((DateTime.Now - _startTime).TotalMinutes >= _maxTime2Wait)
                {
                    Logger.LogInfo(_className, "Killing the old connector..");
                    ProcessUtils.KillProcessByPID(_pid);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(_className, eLogLevel.LEVEL_ERROR, e);
            }
        }
    }
}
