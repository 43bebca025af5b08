/*
 * Lists Outlook add-in registrations, first from the machine hive and then from the user hive. For
 * each subkey under the add-ins key, it writes the subkey name and every value with its name,
 * content and .NET type.
 */
using System;
using Microsoft.Win32;

namespace GalvoTia.InfoTool.Collecters
{
    /// <summary>
    /// This class collects information about the Outlook add-ins. Both for the local machine and user.
    /// </summary>
    internal class OutlookAddinsCollector : BaseCollector
    {
        #region Members

        private const string SOFTWARE_MICROSOFT_OFFICE_OUTLOOK_ADDINS = @"Software\Microsoft\Office\Outlook\Addins";

        #endregion

        #region Constructor
        public OutlookAddinsCollector()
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
            get { return "Outlook Add-ins Information"; }
        }
        #endregion
        #endregion


        #region Methods
        #region Internal

        internal override void Collect()
        {
            WriteLine("Add-ins from Local Machine");
            WriteLine("--------------------------");
            GetAddIns(true);
            WriteLine();
            WriteLine("Add-ins from Current User");
            WriteLine("-------------------------");
            GetAddIns(false);
        }
        #endregion
        #region Private
        /// <summary>
        /// true selects HKEY_LOCAL_MACHINE and false the current user's hive; the assignment below
        /// overrides the default.
        /// </summary>
        private void GetAddIns(bool fromLocalMachine)
        {
            RegistryKey basePath = Registry.CurrentUser;        
            if(fromLocalMachine)
            {
                basePath = Registry.LocalMachine;                
            }
            RegistryKey addinsPath = basePath.OpenSubKey(SOFTWARE_MICROSOFT_OFFICE_OUTLOOK_ADDINS);
            // A missing add-ins key writes nothing, so the section shows only its header lines.
            if (addinsPath != null)
            {
                foreach(string addinName in addinsPath.GetSubKeyNames())
                {
                    WriteLine();
                    WriteLine("Add-in name: " + addinName);

                    RegistryKey addinRegistryPath = addinsPath.OpenSubKey(addinName);
                    // Only the values directly on each add-in key are listed; unlike
                    // RegistryCollector.Collect, deeper subkeys are not visited.
                    string[] valueNames = addinRegistryPath.GetValueNames();
                   
                    foreach(string valueName in valueNames)
                    {
                        object value = addinRegistryPath.GetValue(valueName);
                        WriteLine();
                        WriteLine("Key: " + valueName);               
                        WriteLine("Value: " + value);               
                        // Example: a DWORD value prints as "Value Type: System.Int32", and a value
                        // that reads back as null prints "<NULL>".
                        WriteLine("Value Type: " + ((value != null) ? value.GetType().ToString() : "<NULL>"));
                    }
                    // Each add-in key is closed once it has been listed, and the parent key is
                    // closed after the loop.
                    addinRegistryPath.Close();
                }
                addinsPath.Close();
            }
        }
        #endregion
        #endregion
    }
}
