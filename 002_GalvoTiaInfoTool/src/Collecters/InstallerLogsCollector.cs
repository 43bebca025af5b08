/*
 * Copies the .txt files found directly in the configured bin folder into an "InstallerLogs" folder
 * under the report directory. The default Copy action leaves the sources in place.
 */
#region Using Directives

using System.IO;
using GalvoTia.Utilities.Configuration;

#endregion

namespace GalvoTia.InfoTool.Collecters
{
    #region InstallerLogsCollector (CLASS)
    internal class InstallerLogsCollector : DirectoryCollector
    { 
        #region Constructor
        public InstallerLogsCollector()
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
            get { return "Installer Logs"; }
        }
        #endregion        
        #endregion


        #region Methods
        #region Internal

        internal override void Collect()
        {
            string logSourcePath = CurrentLocalMachineSettings.Instance.LocalMachineSettings.BinPath;
            string logTargetPath = Path.Combine(TargetDirectory.ToString(), "InstallerLogs");

            // Any .txt file in the bin folder is taken, whatever its name; the extension is the
            // only filter.
            Collect(logSourcePath, logTargetPath, ".txt");
        }
        #endregion
        #endregion
    }
    #endregion
}
