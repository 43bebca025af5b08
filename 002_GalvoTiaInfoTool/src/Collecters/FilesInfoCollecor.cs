/*
 * Base for collectors that describe files rather than copy them. For each top-level file of a
 * folder, GetFilesInfo writes a block with the size, timestamps, attributes and version-resource
 * fields, or it writes an "IMPORTANT" line when the folder is missing or empty. Subclasses decide
 * in Collect which folders to pass in.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.IO;
using GalvoTia.Utilities.Configuration;

#endregion

namespace GalvoTia.InfoTool.Collecters
{
    #region FilesInfoCollecor (CLASS)

    internal abstract class FilesInfoCollecor : BaseCollector
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        protected FilesInfoCollecor()
        {
        }
        #endregion

        #region Properties
        #region Internal

        internal override bool CanCollect
        {
            get { return true; }
        }
        #endregion        
        #endregion


        #region Methods
        #region Protected
        /// <summary>
        /// Exceptions from reading a single file are not caught here, so one unreadable file stops
        /// the listing and passes to whoever called Collect.
        /// </summary>
        protected void GetFilesInfo(string path)
        {
            WriteLine("Path: " + path);
            WriteLine();

            if (Directory.Exists(path))
            {
                // Only files count, so a folder with just subfolders is reported as empty.
                if (Directory.GetFiles(path).Length > 0)
                {
                    foreach (string file in Directory.GetFiles(path))
                    {
                        WriteLine();
                        WriteLine("File Name: " + Path.GetFileName(file));
                        WriteLine("Length (bytes): " + new FileInfo(file).Length);
                        WriteLine("Creation: " + File.GetCreationTime(file));
                        WriteLine("Last Access: " + File.GetLastAccessTime(file));
                        WriteLine("Last Write: " + File.GetLastWriteTime(file));
                        // Attributes print as flag names joined by commas, for example "ReadOnly,
                        // Archive".
                        WriteLine("Atributes: " + File.GetAttributes(file));
                        // For a file without a version resource, the fields below come out blank
                        // instead of failing.
                        FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(file);
                        WriteLine("Comments: " + fileVersionInfo.Comments);
                        WriteLine("Company Name: " + fileVersionInfo.CompanyName);
                        WriteLine("File Description: " + fileVersionInfo.FileDescription);
                        WriteLine("Internal Name: " + fileVersionInfo.InternalName);
                        WriteLine("Is Debug: " + fileVersionInfo.IsDebug);
                        WriteLine("Version: " + fileVersionInfo.FileVersion);
                    }
                }
                else
                {
                    WriteLine();
                    WriteLine("IMPORTANT - Directory is empty!");
                }
            }
            else
            {
                WriteLine();
                WriteLine("IMPORTANT - Directory could not be found!");
            }
        }
        #endregion
        #endregion
    }

    #endregion
}
