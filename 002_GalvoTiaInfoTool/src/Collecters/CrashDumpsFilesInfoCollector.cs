/*
 * Lists file metadata for the crash dump folder named in the local machine settings. The files are
 * only described, not copied, and a missing folder is reported as a line in the report.
 */
#region Using Directives

using Microsoft.Win32;
using GalvoTia.Utilities.Configuration;
using GalvoTia.Utilities.Other;

#endregion

namespace GalvoTia.InfoTool.Collecters
{
    #region CrashDumpsFilesInfoCollector (CLASS)
    internal class CrashDumpsFilesInfoCollector : FilesInfoCollecor
    {
        #region Members

        #endregion

        #region Constructor
        public CrashDumpsFilesInfoCollector()
        {

        }
        #endregion
        #region Properties
        #region Internal

        internal override string Title
        {
            get { return "Crash Dump Files"; }
        }
        #endregion        
        #endregion


        #region Methods
        #region Internal

        internal override void Collect()
        {
            // Used as is; a relative value would be resolved against the current working directory
            // by the file calls.
            string path = CurrentLocalMachineSettings.Instance.LocalMachineSettings.CrashDumpsPath;
            GetFilesInfo(path);
        }
        #endregion
        #endregion
    }
    #endregion
}
