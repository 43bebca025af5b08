/*
 * Writes the platform and version number that Environment.OSVersion reports for the machine
 * running the tool.
 */
#region Using Directives

using System;

#endregion

namespace GalvoTia.InfoTool.Collecters
{
    internal class OperatingSystemCollector : BaseCollector
    {
        #region Members



        #endregion

        #region Constructor
        public OperatingSystemCollector()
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
            get { return "Operating System"; }
        }
        #endregion        
        #endregion


        #region Methods
        #region Internal

        internal override void Collect()
        {
            OperatingSystem os = Environment.OSVersion;
            WriteLine("Platform: " + os.Platform);
            // Only the numeric Version is written, not the ServicePack or VersionString
            // properties.
            WriteLine("Version:  " + os.Version.ToString());
        }

        #endregion
        #endregion
    }
}
