using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace KillRunningProcesses
{
	class ProgramMain
	{
		[STAThread]
		///<summary>
		/// -1 ... wrong parameter
		/// -2 ... programm did not run
		/// -3 ... process still running
		/// -10 ... unhandled exception
		///	1 ... process not running
		///</summary>
		///<param name="args">ProgramName, ResultFile</param>
		static void Main(string[] args)
		{
			int iResult = 0;
			Process[] processes = null;

			try
			{
				if ((args == null) || (args.Length != 2))
				{
					iResult = -1;
					return;
				}

				processes = Process.GetProcessesByName(args[0]);
				if (processes.Length < 1)
				{
					iResult = -2;
					return;
				}

				// Kill only starts the termination, so each process is given up to 5 seconds to end
				// before the name is looked up again. HasExited is polled, since under Mono
				// WaitForExit returns at once for a process that is not this one's child.
				foreach (Process aProcess in processes)
				{
					aProcess.Kill();
					for (int i = 0; i < 50 && !aProcess.HasExited; i++)
						Thread.Sleep(100);
				}

				// Process objects from the first lookup are not re-queried, so the check looks up
				// the name again.
				processes = Process.GetProcessesByName(args[0]);
				foreach (Process aProcess in processes)
					if (!aProcess.HasExited)
					{
						iResult = -3;
						return;
					}

				// Success code is 1, not 0, since 0 is only the unset starting value.
				iResult = 1;
				return;
			}
			catch
			{
				iResult = -10;
			}
			finally
			{
				// The result file is written from finally, so every exit path reports a code; with
				// fewer than two arguments there is no path to write to and nothing is written.
				if (args.Length > 1)
				{
					StreamWriter aWriter = File.CreateText(args[1]);
					aWriter.WriteLine(iResult);
					aWriter.Close();
				}
			} // end finally
		} // end Main
	} // end class
} // end namespace
