/*
 * Copies every file directly inside the resources folder, which is the bin folder joined with the
 * configured relative path, into a "Resources" folder under the report directory. The null
 * extension means no file type is filtered out, and the default Copy action keeps the originals.
 */
#region Using Directives

using System.IO;
using GalvoTia.Utilities.Configuration;

#endregion

namespace GalvoTia.InfoTool.Collecters
{
    internal class ResourceCollector : DirectoryCollector
    {
        #region Members



        #endregion

        #region Constructor
        public ResourceCollector()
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
            get { return "Resource Directory"; }
        }
        #endregion        
        #endregion


        #region Methods
        #region Internal
        internal override void Collect()
        {
             // This is the same path as the second listing in ConnectorFilesInfoCollecor, but here
             // the files are copied rather than described.
             string resourceSourcePath = Path.Combine(CurrentLocalMachineSettings.Instance.LocalMachineSettings.BinPath, CurrentLocalMachineSettings.Instance.LocalMachineSettings.ResourcesRelPath);
             string resourceTargetPath = Path.Combine(TargetDirectory.ToString(), "Resources");

             Collect(resourceSourcePath, resourceTargetPath, null);
        }

        #endregion
        #endregion
    }
}
