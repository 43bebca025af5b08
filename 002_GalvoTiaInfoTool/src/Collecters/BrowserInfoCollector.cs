/*
 * Reports browser registration and versions. It dumps the StartMenuInternet registry tree from the
 * machine hive and then from the user hive through RegistryCollector.Collect, and afterwards reads
 * two version values from the machine hive through RegistryManager.
 */
#region Using Directives

using Microsoft.Win32;
using GalvoTia.Utilities.Other;

#endregion

namespace GalvoTia.InfoTool.Collecters
{
    #region BrowserInfoCollector (CLASS)
    internal class BrowserInfoCollector : RegistryCollector
    {
        #region Members

        /// <summary>
        /// These paths are relative to a hive, which is chosen at each call by the HKEY_* string or
        /// the eCategory argument.
        /// </summary>
        private const string REG_PATH_SOFTWARE_CLIENTS_STARTMENUINTERNET = "SOFTWARE\\Clients\\StartMenuInternet";
        private const string REG_PATH_SOFTWARE_MICROSOFT_INTERNETEXPLORER = "SOFTWARE\\Microsoft\\Internet Explorer";
        private const string REG_PATH_SOFTWARE_MOZILLA_MOZILLAFIREFOX = "SOFTWARE\\Mozilla\\Mozilla Firefox";
        private const string REG_KEY_INTERNETEXPLORER_VERSION = "Version";
        private const string REG_KEY_MOZILLAFIREFOX_VERSION = "CurrentVersion";

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public BrowserInfoCollector()
        {
            
        }
        #endregion

        #region Properties
        #region Internal

        /// <summary>
        /// Always true; missing keys are reported inside Collect instead of the section being
        /// skipped.
        /// </summary>
        internal override bool CanCollect
        {
            get { return true; }
        }
        internal override string Title
        {
            get { return "Browser Information"; }
        }
        #endregion        
        #endregion


        #region Methods
        #region Internal

        internal override void Collect()
        {
            WriteLine("From local machine:");
            WriteLine();
            Collect(HKEY_LOCAL_MACHINE, REG_PATH_SOFTWARE_CLIENTS_STARTMENUINTERNET);
            WriteLine();

            WriteLine("From current user:");
            WriteLine();
            Collect(HKEY_CURRENT_USER, REG_PATH_SOFTWARE_CLIENTS_STARTMENUINTERNET);
            WriteLine();

            // A null from GetValue is written as "Not installed."; any other value is written
            // through ToString.
            object ieVersion = RegistryManager.Instance.GetValue(RegistryManager.eCategory.LocalMachine, REG_PATH_SOFTWARE_MICROSOFT_INTERNETEXPLORER, REG_KEY_INTERNETEXPLORER_VERSION);
            WriteLine("Internet Explorer Version: " + ((ieVersion != null) ? ieVersion.ToString() : "Not installed."));
            WriteLine();

            // The same pattern applies to the second version value, which is read from a value
            // named CurrentVersion rather than Version.
            object firefoxVersion = RegistryManager.Instance.GetValue(RegistryManager.eCategory.LocalMachine, REG_PATH_SOFTWARE_MOZILLA_MOZILLAFIREFOX, REG_KEY_MOZILLAFIREFOX_VERSION);
            WriteLine("FireFox Version: " + ((firefoxVersion != null) ? firefoxVersion.ToString() : "Not installed."));
        }

        #endregion
        #endregion
    }
    #endregion
}
