/*
 * Base for every report section: subclasses supply a Title, a CanCollect flag and a Collect
 * method, and write through the shared WriteLine/Write helpers into one text file. Start clears
 * and recreates a working folder under TEMP, then opens GeneralInformation.txt in it and writes a
 * header, and Finish closes that file. The writer is static, so Start must run once before any
 * collector writes and Finish must run after the last one, whichever instances make those calls.
 */
#region Using Directives

using System;
using System.IO;
using GalvoTia.Utilities.Logger;
using Logger = GalvoTia.Utilities.Logger;

#endregion

namespace GalvoTia.InfoTool.Collecters
{
    #region BaseCollector (CLASS)
    internal abstract class BaseCollector
    {
        #region Members
        #region Private

        /// <summary>
        /// Shared by all collector instances and null until Start runs, so a write before Start
        /// throws.
        /// </summary>
        private static StreamWriter _streamWriter;

        private static readonly ClassName _className = new ClassName("InfoTool.Collecters.BaseCollector");

        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        protected BaseCollector()
        {
            
        }
        #endregion

        #region Properties
        #region Internal

        internal abstract bool CanCollect { get; }
        internal abstract string Title { get; }
        internal static DirectoryInfo TargetDirectory
        {
            get
            {
                // Example: TEMP set to C:\Tmp gives C:\Tmp\_GalvoTiaInfoTool, and an unset or
                // blank TEMP falls back to c:\temp\_GalvoTiaInfoTool. A new DirectoryInfo is
                // built, and the path logged, on every read.
                string tempDir = Environment.GetEnvironmentVariable("TEMP");
                if ((tempDir == null) || (tempDir.Trim().Equals(String.Empty)))
                {
                    tempDir = @"c:\temp";
                }

                Logger.Logger.LogInfo(_className, "tempDir is: {0}", tempDir);

                return new DirectoryInfo(Path.Combine(tempDir, @"_GalvoTiaInfoTool"));
            }
        }
        #endregion
        #region Private

        private static FileInfo TargetGeneralFile
        {
            get
            {
                return new FileInfo(Path.Combine(TargetDirectory.FullName, "GeneralInformation.txt"));
            }
        }
            
        #endregion
        #endregion

        #region Methods
        #region Internal
        internal abstract void Collect();
        internal void WriteLine()
        {
            _streamWriter.WriteLine();
        }
        internal void WriteLine(string str)
        {
            _streamWriter.WriteLine(str);
        }
        internal void Write(string str)
        {
            _streamWriter.Write(str);
        }
        /// <summary>
        /// The order matters: the old folder is wiped first so that files from an earlier run are
        /// not mixed in, then it is recreated, and only then is the report file created inside it.
        /// </summary>
        internal void Start()
        {
            // Remove directory
            try
            {
                // A failed delete, for example one caused by a locked file, is swallowed, and the
                // run carries on with whatever is left in the folder.
                if (Directory.Exists(TargetDirectory.FullName))
                {
                    Directory.Delete(TargetDirectory.FullName, true);
                }
            }
            catch
            {
                // Deliberately left empty
            }

            // Create directory
            if (!Directory.Exists(TargetDirectory.FullName))
            {
                Directory.CreateDirectory(TargetDirectory.FullName);
            }

            // Create info file
            _streamWriter = File.CreateText(TargetGeneralFile.FullName);
            // CreateText above replaces any existing report file; these lines write the fixed
            // header that comes before every section.
            _streamWriter.WriteLine("Information tool for GalvoTia Connector for Outlook.");
            _streamWriter.WriteLine("Date: " + DateTime.Now.ToString());
            _streamWriter.WriteLine();
            _streamWriter.WriteLine("--------------------------------------------------------------------");
            _streamWriter.WriteLine();
        }
        /// <summary>
        /// Must follow the last write, because it flushes and closes the shared writer; any later
        /// WriteLine throws until Start runs again.
        /// </summary>
        internal void Finish()
        {
            _streamWriter.Close();
        }
        #endregion
        #endregion
    }
    #endregion
}
