/*
 * Base for collectors that dump registry keys. Collect opens a key under one of three hives, named
 * by a string constant, writes each value as "path\name: value", and then recurses into every
 * subkey. A failure to open is logged through the logger and reported in the file as a missing
 * key.
 */
#region Using Directives

using System;
using System.IO;
using Microsoft.Win32;
using GalvoTia.Utilities.Logger;
using Logger = GalvoTia.Utilities.Logger;

#endregion


namespace GalvoTia.InfoTool.Collecters
{
    #region RegistryCollector (CLASS)
    internal abstract class RegistryCollector : BaseCollector
    {
        #region Members

        private static readonly ClassName _className = new ClassName("InfoTool.Collecters.RegistryCollector");

        /// <summary>
        /// These are the accepted values for the HKEYString argument; any other string opens
        /// nothing and is reported as a missing key.
        /// </summary>
        internal const string HKEY_CLASSES_ROOT = "ClassesRoot";
        internal const string HKEY_LOCAL_MACHINE = "LocalMachine";
        internal const string HKEY_CURRENT_USER = "CurrentUser";

        #endregion


        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        protected RegistryCollector()
        {
        }
        #endregion

        #region Methods
        #region Internal

        internal void Collect(string HKEYString, string registryKeyPath)
        {
            // Path.Combine is used here only to join with a backslash; for example, "LocalMachine"
            // and "SOFTWARE\X" give "LocalMachine\SOFTWARE\X".
            WriteLine("Collecting information from: " + Path.Combine(HKEYString, registryKeyPath));
            RegistryKey registryKey = null;
            try
            {
                switch (HKEYString)
                {
                    case HKEY_LOCAL_MACHINE:
                        registryKey = Registry.LocalMachine.OpenSubKey(registryKeyPath);
                        break;
                    case HKEY_CURRENT_USER:
                        registryKey = Registry.CurrentUser.OpenSubKey(registryKeyPath);
                        break;
                    case HKEY_CLASSES_ROOT:
                        registryKey = Registry.ClassesRoot.OpenSubKey(registryKeyPath);
                        break;
                }
            }
            catch(Exception exc)
            {
                // A refused open, for example for lack of rights, is logged and then falls through
                // to the "does not exist" line below.
                Logger.Logger.LogException(_className, eLogLevel.ERROR, exc);
            }

            if (registryKey == null)
            {
                WriteLine("Registry key does not exist.");
                return;
            }

            // Write values
            foreach (string valueName in registryKey.GetValueNames())
            {
                // Values print in their default string form, so a multi-string or binary value
                // shows its type name, such as System.String[], rather than its contents.
                WriteLine(Path.Combine(registryKeyPath, valueName) + ": " + registryKey.GetValue(valueName));
            }

            // Go over sub keys
            foreach(string subKeyName in registryKey.GetSubKeyNames())
            {
                // Depth-first recursion through the whole subtree; each opened key is closed once
                // its subkeys are done.
                Collect(HKEYString, Path.Combine(registryKeyPath, subKeyName));
            }
            registryKey.Close();
        }
        #endregion
        #endregion
    }
    #endregion
}
