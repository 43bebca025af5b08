/*
 * Copies the .log files directly inside the configured bin folder into a "RedemptionLogs" folder
 * under the report directory. DirectoryCollector does the filtering, copying and reporting, and
 * the default Copy action keeps the sources.
 */
#region Using Directives

using System.IO;
using GalvoTia.Utilities.Configuration;

#endregion
namespace GalvoTia.InfoTool.Collecters
{
    internal class RedemptionLogsCollector : DirectoryCollector
    {
        #region Members



        #endregion

        #region Constructor
        public RedemptionLogsCollector()
        {

        }
        #endregion
        #region Properties
        #region Internal

        internal override bool CanCollect
        {
            get
            {
                return true;
            }
        }
        internal override string Title
        {
            get
            {
                return "Redemption Logs";
            }
        }
        #endregion
        #endregion


        #region Methods
        #region Internal

        internal override void Collect()
        {
            string logSourcePath = CurrentLocalMachineSettings.Instance.LocalMachineSettings.BinPath;
            string logTargetPath = Path.Combine(TargetDirectory.ToString(), "RedemptionLogs");

            // Other collectors also scan this bin folder for .txt and .config files; the extension
            // keeps these sets apart.
            Collect(logSourcePath, logTargetPath, ".log");
        }

        #endregion
        #endregion
    }
}
