/*
 * Shared copy step for collectors that gather files. Collect copies the matching top-level files
 * of one folder into a target folder under the report directory and writes each copy or failure to
 * the report. It then may delete the copied files or the source folder, depending on
 * DirectoryCollectorAction, which a subclass can override. Subfolders are neither copied nor
 * searched.
 */
#region Using Directives

using System;
using System.IO;

#endregion

namespace GalvoTia.InfoTool.Collecters
{
    #region DirectoryCollector (CLASS)
    internal abstract class DirectoryCollector : BaseCollector
    {
        #region Internal struct

        /// <summary>
        /// Copy leaves the source alone; CopyAndRemoveFiles deletes the matched files after
        /// copying; CopyAndRemoveDirectory tries to delete the source folder itself.
        /// </summary>
        internal enum eDirectoryCollectorAction
        {
            Copy,
            CopyAndRemoveFiles,
            CopyAndRemoveDirectory
        }

        #endregion

        #region Members


       
        #endregion

        #region Constructor
        protected DirectoryCollector()
        {

        }
        #endregion
        #region Properties
        #region Internal

        internal override bool CanCollect
        {
            get { return true; }
        }
        /// <summary>
        /// A subclass that returns anything other than Copy turns the collection into a move.
        /// </summary>
        internal virtual eDirectoryCollectorAction DirectoryCollectorAction
        {
            get
            {
                return eDirectoryCollectorAction.Copy;
            }
        }
        #endregion        
        #endregion


        #region Methods
        #region Internal

        /// <summary>
        /// The extension is compared case-insensitively after trimming and must include the dot; a
        /// null or blank extension matches every file. Example: ".config" matches "App.CONFIG" but
        /// not "App.config.bak", whose extension is ".bak".
        /// </summary>
        internal void Collect(string sourcePath, string targetPath, string extension)
        {
            WriteLine("Collecting all files from: " + sourcePath);

            if (Directory.Exists(sourcePath))
            {
                // A folder that holds only subfolders counts as empty here, since only files are
                // counted.
                if (Directory.GetFiles(sourcePath).Length > 0)
                {
                    if (!Directory.Exists(targetPath))
                    {
                        Directory.CreateDirectory(targetPath);
                    }
                    // Copy
                    foreach (string file in Directory.GetFiles(sourcePath))
                    {
                        try
                        {
                            if (((extension != null) && (!extension.Trim().Equals(String.Empty)) && (Path.GetExtension(file).Trim().ToLower().Equals(extension.Trim().ToLower()))) || ((extension == null) || (extension.Trim().Equals(String.Empty))))
                            {
                                WriteLine("Copying '" + file + "'.");
                                // File.Copy without overwrite throws when the target already
                                // exists; that case lands in the catch and is written as a failed
                                // copy.
                                File.Copy(file, Path.Combine(targetPath, Path.GetFileName(file)));
                            }
                        }
                        catch (Exception exc)
                        {
                            WriteLine("Failed to copy '" + file + "'.");
                            WriteLine("Reason: " + exc.Message);
                        }
                    }

                    // Remove
                    switch(DirectoryCollectorAction)
                    {
                        case eDirectoryCollectorAction.Copy:
                            return;
                        case eDirectoryCollectorAction.CopyAndRemoveDirectory:
                            try
                            {
                                // Directory.Delete without the recursive flag throws if the folder
                                // still has entries; any failure is written to the report rather
                                // than thrown.
                                Directory.Delete(sourcePath);
                            }
                            catch (Exception exc)
                            {
                                WriteLine("Failed to delete source directory. source directory: '" + sourcePath + "'.");
                                WriteLine("Reason: " + exc.Message);
                            }
                            break;
                        case eDirectoryCollectorAction.CopyAndRemoveFiles:
                            // The files are listed again and filtered with the same extension test
                            // as the copy loop, so only files of the collected kind are deleted.
                            foreach (string file in Directory.GetFiles(sourcePath))
                            {
                                try
                                {
                                    if (((extension != null) && (!extension.Trim().Equals(String.Empty)) && (Path.GetExtension(file).Trim().ToLower().Equals(extension.Trim().ToLower()))) || ((extension == null) || (extension.Trim().Equals(String.Empty))))
                                    {
                                        WriteLine("Deleting '" + file + "'.");
                                        File.Delete(file);
                                    }
                                }
                                catch (Exception exc)
                                {
                                    WriteLine("Failed to delete '" + file + "'.");
                                    WriteLine("Reason: " + exc.Message);
                                }
                            }
                            break;
                        default:
                            // Reached only for a value outside the three named members, such as a
                            // cast integer.
                            WriteLine("Unknown eDirectoryCollectorAction: " + DirectoryCollectorAction);
                            break;
                    }
                }
                else
                {
                    WriteLine("Directory '" + sourcePath + "' is empty.");
                }
            }
            else
            {
                WriteLine("Directory '" + sourcePath + "' does not exist.");
            }
        }

        #endregion
        #endregion
    }
    #endregion
}
