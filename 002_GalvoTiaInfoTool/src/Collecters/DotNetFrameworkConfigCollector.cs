/*
 * Copies the .config files found in each version folder's config subfolder, under the Windows .NET
 * Framework folder, into a matching folder tree under the report directory. It reuses the
 * DirectoryCollector copy step.
 */
#region Using Directives

using System;
using System.IO;

#endregion
namespace GalvoTia.InfoTool.Collecters
{
    #region DotNetFrameworkConfigCollector (CLASS)
    internal class DotNetFrameworkConfigCollector : DirectoryCollector
    {
        #region Members



        #endregion

        #region Constructor
        public DotNetFrameworkConfigCollector()
        {

        }
        #endregion
        #region Properties
        #region Internal

        internal override string Title
        {
            get { return ".NET Framework Config Files"; }
        }
        internal override bool CanCollect
        {
            get
            {
                return true;
            }
        }
        #endregion        
        #endregion


        #region Methods
        #region Internal
        internal override void Collect()
        {
            // The 32-bit Framework folder of the Windows folder; the Framework64 folder is not
            // covered. A missing folder throws here.
            string[] directories = Directory.GetDirectories(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), @"Microsoft.NET\Framework"));
            string configSourcePath;
            string configTargetPath;

            foreach (string directory in directories)
            {
                // Version folders without a config subfolder are skipped, and nothing is written
                // for them.
                configSourcePath = Path.Combine(directory, "config");

                if (Directory.Exists(configSourcePath))
                {
                    // Example: a version folder named v1 gives <report dir>\DotNet Config
                    // files\v1\config. This keeps each version's files apart, since names such as
                    // machine.config repeat across versions.
                    configTargetPath = Path.Combine(TargetDirectory.ToString(), Path.Combine("DotNet Config files", Path.Combine(Path.GetFileName(directory), "config")));

                    Collect(configSourcePath, configTargetPath, ".config");
                }
            }
        }
        #endregion
        #endregion
    }
    #endregion
}
