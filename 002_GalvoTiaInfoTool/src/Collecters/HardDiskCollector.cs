/*
 * Reports the total size and free space of the logical drive that holds this tool's assembly, by
 * querying the WMI Win32_LogicalDisk class for that drive letter.
 */
#region Using Directives

using System.Management;
using System.Reflection;

#endregion

namespace GalvoTia.InfoTool.Collecters
{
    internal class HardDiskCollector : BaseCollector
    {
        #region Members



        #endregion

        #region Constructor
        public HardDiskCollector()
        {

        }
        #endregion
        #region Properties
        #region Internal

        internal override bool CanCollect
        {
            get { return true; }
        }
        internal override string Title
        {
            get { return "Logical Drive Usage"; }
        }
        #endregion        
        #endregion


        #region Methods
        #region Internal
        internal override void Collect()
        {
            string assemblyPath = Assembly.GetExecutingAssembly().Location;
            string fullDriveName = System.IO.Path.GetPathRoot(assemblyPath); // wil return somthing like: C:\\
            string partialDriveName = fullDriveName.Substring(0, fullDriveName.Length - 1); // shortened version for WMI

            // Example: a root of "C:\" becomes "C:", which gives the object path
            // win32_logicaldisk.deviceid='C:'.
            ManagementObject logicalDisk = new ManagementObject("win32_logicaldisk.deviceid='" + partialDriveName + "'");

            // Get loads the properties from WMI, and the indexer reads below depend on it; it
            // throws if no such disk exists.
            logicalDisk.Get();
            
            // Size and FreeSpace are byte counts as WMI returns them, written unformatted.
            WriteLine("Logical Disk '" + partialDriveName + "' Size = " + logicalDisk["Size"] + " bytes");
            WriteLine("Logical Disk '" + partialDriveName + "' FreeSpace = " + logicalDisk["FreeSpace"] + " bytes");
            logicalDisk.Dispose();
        }

        #endregion
        #endregion
    }
}
