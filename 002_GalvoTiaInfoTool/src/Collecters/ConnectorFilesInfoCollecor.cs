/*
 * Writes file metadata for the bin folder and then for its resources subfolder, both taken from
 * the local machine settings. GetFilesInfo does the listing and reports a missing or empty folder
 * instead of failing.
 */
#region Using Directives

using System.IO;
using GalvoTia.Utilities.Configuration;

#endregion

namespace GalvoTia.InfoTool.Collecters
{
    #region ConnectorFilesInfoCollecor (CLASS)
    internal class ConnectorFilesInfoCollecor : FilesInfoCollecor
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ConnectorFilesInfoCollecor()
        {
            
        }
        #endregion

        #region Properties
        #region Internal

        internal override string Title
        {
            get { return "Connector Files"; }
        }

        #endregion        
        #endregion


        #region Methods
        #region Internal

        internal override void Collect()
        {
            GetFilesInfo(CurrentLocalMachineSettings.Instance.LocalMachineSettings.BinPath);
            WriteLine();
            // The resources path is relative, so it is joined onto the bin folder; a rooted
            // ResourcesRelPath would replace the bin part, as Path.Combine does.
            GetFilesInfo(Path.Combine(CurrentLocalMachineSettings.Instance.LocalMachineSettings.BinPath, CurrentLocalMachineSettings.Instance.LocalMachineSettings.ResourcesRelPath));
        }

        #endregion
        #endregion
    }
    #endregion
}
