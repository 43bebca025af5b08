/*
 * Dumps the registry tree at RegistryManager.REGISTRY_PATH_OL_CLSID under HKEY_CLASSES_ROOT,
 * recursively, through the shared RegistryCollector.Collect.
 */
using GalvoTia.Utilities.Other;

namespace GalvoTia.InfoTool.Collecters
{
    internal class OutlookCLSIDCollector : RegistryCollector
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public OutlookCLSIDCollector()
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
            get { return"OL CSID Registry:"; }
        }
        #endregion        
        #endregion


        #region Methods
        #region Internal

        internal override void Collect()
        {
            WriteLine("From Classes Root:");
            WriteLine();
            // ClassesRoot is a merged view of the machine and user class registrations, so this
            // shows whichever entry Windows resolves.
            Collect(HKEY_CLASSES_ROOT, RegistryManager.REGISTRY_PATH_OL_CLSID);
            WriteLine();
        }

        #endregion
        #endregion
    }
}
