/*
 * Copies every file from the logs folder named in the logger settings into a "Logs" folder under
 * the report directory. A static property shared by all instances decides whether the originals
 * are deleted afterwards.
 */
#region Using Directives

using System.IO;
using GalvoTia.Utilities.Configuration;

#endregion


namespace GalvoTia.InfoTool.Collecters
{
    #region LogsCollector (CLASS)
    internal class LogsCollector : DirectoryCollector
    {
        #region Members
        /// <summary>
        /// Static and defaulting to Copy, so a value set through LogsCollectionAction applies to
        /// every LogsCollector and must be set before Collect runs.
        /// </summary>
        private static eDirectoryCollectorAction _logsCollectionAction = eDirectoryCollectorAction.Copy;        
        #endregion

        #region Constructor
        public LogsCollector()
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
            get { return "Generated Logs"; }
        }
        internal override eDirectoryCollectorAction DirectoryCollectorAction
        {
            get
            {
                return _logsCollectionAction;
            }
        }
        internal static eDirectoryCollectorAction LogsCollectionAction
        {
            set
            {
                _logsCollectionAction = value;
            }
        }
        #endregion        
        #endregion


        #region Methods
        #region Internal
        internal override void Collect()
        {
            string logSourcePath = CurrentLocalMachineSettings.Instance.LocalMachineSettings.LoggerSettings.LogsDirectory;
            string logTargetPath = Path.Combine(TargetDirectory.ToString(), "Logs");

            // A null extension selects all files in the folder, not just one kind.
            Collect(logSourcePath, logTargetPath, null);
        }
        #endregion
        #endregion
    }
    #endregion
}
