/*
 * Dumps the registry tree at RegistryManager.REGISTRY_PATH_SOFTWARE_GALVOTIA from the machine and
 * user hives, then two add-in class registration keys under the user's Software\Classes.
 * RegistryCollector.Collect walks each one recursively, with a header and a blank line around it.
 */
using GalvoTia.Utilities.Other;

namespace GalvoTia.InfoTool.Collecters
{
    internal class GalvoTiaRegistryCollector : RegistryCollector
    {
        #region Members



        #endregion

        #region Constructor
        public GalvoTiaRegistryCollector()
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
            get { return "GalvoTia Related Registry:"; }
        }
        #endregion        
        #endregion


        #region Methods
        #region Internal

        internal override void Collect()
        {
            WriteLine("From local machine:");
            WriteLine();
            Collect(HKEY_LOCAL_MACHINE, RegistryManager.REGISTRY_PATH_SOFTWARE_GALVOTIA);
            WriteLine();
            WriteLine("From current user:");
            WriteLine();
            Collect(HKEY_CURRENT_USER, RegistryManager.REGISTRY_PATH_SOFTWARE_GALVOTIA);
            WriteLine();
            WriteLine("Add-in Classes\\CLSID:");
            WriteLine();
            // Only the user hive is read for these class keys, so a machine-wide registration does
            // not appear here.
            Collect(HKEY_CURRENT_USER, "Software\\Classes\\CLSID\\{BD344846-35AF-4EE2-B364-AC14BCB565FE}");
            WriteLine();
            WriteLine("Add-in Classes:");
            WriteLine();
            Collect(HKEY_CURRENT_USER, "Software\\Classes\\OutlookAddin.InternalApplication");
        }

        #endregion
        #endregion
    }
}
