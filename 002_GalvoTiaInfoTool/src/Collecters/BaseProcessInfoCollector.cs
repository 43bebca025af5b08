/*
 * Writes a property dump for each running process whose name a subclass supplies, plus a variant
 * that walks all running processes. Collect looks the processes up by name and writes a count,
 * then one block per process. Each property sits in its own try, so a property the system refuses,
 * or one that only exists after exit, drops just that line. AllProcessesInfoCollector reuses this
 * by changing the reported name before each call to the base Collect, so that name is state shared
 * between its ProcessName, Title and Collect.
 */
#region Using Directives

using System.Diagnostics;

#endregion

namespace GalvoTia.InfoTool.Collecters
{
    #region BaseProcessInfoCollector (CLASS)
    /// <summary>
    /// Subclasses only provide ProcessName; the title, the availability check and the dump are
    /// shared.
    /// </summary>
    internal abstract class BaseProcessInfoCollector : BaseCollector
    {
        #region Members
        #region Private

        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        protected BaseProcessInfoCollector()
        {
           
        }
        #endregion

        #region Properties
        #region Internal

        /// <summary>
        /// True unless the name lookup throws. Finding zero processes still counts as collectable,
        /// and Collect then reports a count of 0.
        /// </summary>
        internal override bool CanCollect
        {
            get
            {
                try
                {
                    Process.GetProcessesByName(ProcessName);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Example: a ProcessName of "notepad" gives "Process Information for notepad".
        /// </summary>
        internal override string Title
        {
            get { return "Process Information for " + ProcessName; }
        }
        #endregion
        #region Protected

        /// <summary>
        /// A bare process name as Process.GetProcessesByName expects it, with no path and no
        /// ".exe".
        /// </summary>
        protected abstract string ProcessName { get; }

        #endregion
        #endregion

        #region Methods
        #region Internal

        internal override void Collect()
        {
            // Queried afresh at write time; the count line below uses the length of this array.
            Process[] processes = Process.GetProcessesByName(ProcessName);

            WriteLine("--- start ---");
            WriteLine("Number of '" + ProcessName + "' found: " + processes.Length);
            WriteLine();

            foreach (Process process in processes)
            {
                try
                {
                    // Each property read can throw on its own, for example when access to the
                    // process is denied or the process has exited meanwhile; the empty catch lets
                    // the next property still be written.
                    WriteLine("Process ID: " + process.Id);
                }
                catch
                {
                    // left empty deliberately
                }
                try
                {
                    // ExitCode and ExitTime throw for a process that is still running, so for live
                    // processes these two lines are normally absent.
                    WriteLine("ExitCode: " + process.ExitCode);
                }
                catch
                {
                    // left empty deliberately
                }
                try
                {
                    WriteLine("ExitTime: " + process.ExitTime);
                }
                catch
                {
                    // left empty deliberately
                }
                try
                {
                    WriteLine("HandleCount: " + process.HandleCount);
                }
                catch
                {
                    // left empty deliberately
                }
                try
                {
                    WriteLine("MachineName: " + process.MachineName);
                }
                catch
                {
                    // left empty deliberately
                }
                try
                {
                    WriteLine("MaxWorkingSet: " + process.MaxWorkingSet);
                }
                catch
                {
                    // left empty deliberately
                }
                try
                {
                    WriteLine("MinWorkingSet: " + process.MinWorkingSet);
                }
                catch
                {
                    // left empty deliberately
                }
                try
                {
                    WriteLine("NonpagedSystemMemorySize: " + process.NonpagedSystemMemorySize);
                }
                catch
                {
                    // left empty deliberately
                }
                try
                {
                    WriteLine("PagedSystemMemorySize: " + process.PagedSystemMemorySize);
                }
                catch
                {
                    // left empty deliberately
                }
                try
                {
                    WriteLine("PeakPagedMemorySize: " + process.PeakPagedMemorySize);
                }
                catch
                {
                    // left empty deliberately
                }
                try
                {
                    WriteLine("PeakVirtualMemorySize: " + process.PeakVirtualMemorySize);
                }
                catch
                {
                    // left empty deliberately
                }
                try
                {
                    WriteLine("PeakWorkingSet: " + process.PeakWorkingSet);
                }
                catch
                {
                    // left empty deliberately
                }
                try
                {
                    WriteLine("PriorityBoostEnabled: " + process.PriorityBoostEnabled);
                }
                catch
                {
                    // left empty deliberately
                }
                try
                {
                    WriteLine("PrivateMemorySize: " + process.PrivateMemorySize);
                }
                catch
                {
                    // left empty deliberately
                }
                try
                {
                    WriteLine("PrivilegedProcessorTime: " + process.PrivilegedProcessorTime);
                }
                catch
                {
                    // left empty deliberately
                }
                try
                {
                    WriteLine("Responding: " + process.Responding);
                }
                catch
                {
                    // left empty deliberately
                }
                try
                {
                    WriteLine("StartTime: " + process.StartTime);
                }
                catch
                {
                    // left empty deliberately
                }
                try
                {
                    // Only the thread count is written, not details for each thread.
                    WriteLine("Threads: " + process.Threads.Count);
                }
                catch
                {
                    // left empty deliberately
                }
                try
                {
                    WriteLine("TotalProcessorTime: " + process.TotalProcessorTime);
                }
                catch
                {
                    // left empty deliberately
                }
                try
                {
                    WriteLine("UserProcessorTime: " + process.UserProcessorTime);
                }
                catch
                {
                    // left empty deliberately
                }
                try
                {
                    WriteLine("VirtualMemorySize: " + process.VirtualMemorySize);
                }
                catch
                {
                    // left empty deliberately
                }
                try
                {
                    WriteLine("WorkingSet: " + process.WorkingSet);
                }
                catch
                {
                    // left empty deliberately
                }

                // A blank line separates one process block from the next.
                WriteLine();
            }

            // The embedded newlines put an extra empty line before and after the end marker.
            WriteLine("\n--- end ---\n");
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// This class collect information about all currently running processes.
    /// </summary>
    internal class AllProcessesInfoCollector : BaseProcessInfoCollector
    {
        #region Members
        #region Private

        /// <summary>
        /// Starts as "All Processes", so Title reads "Process Information for All Processes" before
        /// Collect runs. Collect overwrites it for each process and leaves the last process name in
        /// place afterwards.
        /// </summary>
        private string currentProcessName = "All Processes";

        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public AllProcessesInfoCollector()
        {

        }

        #endregion
        #region Properties
        #region ProcessName

        /// <summary>
        /// ProcessName.
        /// </summary>
        protected override string ProcessName
        {
            get
            {
                return currentProcessName;
            }
        }

        #endregion
        #endregion

        #region Methods
        #region Internal

        /// <summary>
        /// Calls the base Collect once per running process and switches the reported name first.
        /// Because the base re-queries by name, a name shared by n processes yields n blocks that
        /// each list all n; for example, three processes named worker produce three blocks of three
        /// entries.
        /// </summary>
        internal override void Collect()
        {
            Process[] processes = Process.GetProcesses();
            foreach (Process process in processes)
            {
                currentProcessName = process.ProcessName;
                base.Collect(); 	
            }
        }
        #endregion
        #endregion
    }

    #endregion
}
