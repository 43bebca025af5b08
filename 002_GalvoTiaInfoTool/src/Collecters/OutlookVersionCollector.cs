/*
 * Finds the Outlook executable through the App Paths registry entry and writes the
 * version-resource fields of OUTLOOK.EXE. If the registry path or the file is missing, one
 * explanatory line is written and the section ends early.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using GalvoTia.Utilities.Other;

#endregion

namespace GalvoTia.InfoTool.Collecters
{
    internal class OutlookVersionCollector : BaseCollector
    {
        #region Members



        #endregion

        #region Constructor
        public OutlookVersionCollector()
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
            get { return "Outlook Version"; }
        }
        #endregion        
        #endregion


        #region Methods
        #region Internal
        internal override void Collect()
        {
            // The as-cast turns a value of any non-string type, as well as a null result, into
            // null, which the check below treats like an empty path.
            string outlookPath = RegistryManager.Instance.GetValue(RegistryManager.eCategory.LocalMachine, RegistryManager.REGISTRY_PATH_SOFTWARE_MICROSOFT_WINDOWS_CURRENTVERSION_APPPATHS_OUTLOOKdotEXE, "Path") as string;

            if ((outlookPath == null) || (outlookPath.Trim().Equals(String.Empty)))
            {
                WriteLine("Outlook path could not be found.");
                return;
            }

            // The registry Path value names the folder, so the file name is appended; for example,
            // C:\Office gives C:\Office\OUTLOOK.EXE.
            string outlookExePath = Path.Combine(outlookPath, "OUTLOOK.EXE");

            if (!File.Exists(outlookExePath))
            {
                WriteLine("Outlook exe file could not be found at: " + outlookExePath);
                return;
            }

            // Only the version resource is read; the file is not loaded or run.
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(outlookExePath);
            
            WriteLine("Comments: " + fileVersionInfo.Comments);
            WriteLine("Company Name: " + fileVersionInfo.CompanyName);
            WriteLine("File Description: " + fileVersionInfo.FileDescription);
            WriteLine("Internal Name: " + fileVersionInfo.InternalName);
            WriteLine("Is Debug: " + fileVersionInfo.IsDebug);
            WriteLine("Version: " + fileVersionInfo.FileVersion);
        }

        #endregion
        #endregion
    }
}
