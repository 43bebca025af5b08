/*
 * Copies every top-level file with a .config extension from the configured bin folder into a
 * "Connector Config Files" folder under the report directory. It uses the plain Copy action
 * inherited from DirectoryCollector, so the source files stay in place.
 */
#region Using Directives

using System.IO;
using GalvoTia.Utilities.Configuration;

#endregion

namespace GalvoTia.InfoTool.Collecters
{
    #region ConfigurationFilesCollector (CLASS)
    internal class ConfigurationFilesCollector : DirectoryCollector
    {
        #region Members



        #endregion

        #region Constructor
        public ConfigurationFilesCollector()
        {

        }
        #endregion
        #region Properties
        #region Internal

        internal override string Title
        {
            get { return "Configuration Files"; }
        }
        #endregion        
        #endregion


        #region Methods
        #region Internal

        internal override void Collect()
        {
            string configSourcePath = CurrentLocalMachineSettings.Instance.LocalMachineSettings.BinPath;
            // Example: with the report directory C:\Tmp\_GalvoTiaInfoTool, this is
            // C:\Tmp\_GalvoTiaInfoTool\Connector Config Files.
            string configTargetPath = Path.Combine(TargetDirectory.ToString(),"Connector Config Files");

            Collect(configSourcePath, configTargetPath, ".config");
        }
        #endregion
        #endregion
    }
    #endregion
}
