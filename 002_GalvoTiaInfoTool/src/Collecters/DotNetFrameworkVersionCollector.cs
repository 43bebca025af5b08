/*
 * Writes one line with the version of the runtime that is executing this tool, taken from
 * Environment.Version.
 */
#region Using Directives

using System;

#endregion

namespace GalvoTia.InfoTool.Collecters
{
    internal class DotNetFrameworkVersionCollector : BaseCollector
    {
        #region Members



        #endregion

        #region Constructor
        public DotNetFrameworkVersionCollector()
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
            get { return ".NET Framework Version"; }
        }
        #endregion        
        #endregion


        #region Methods

        #region Internal

        internal override void Collect()
        {
            // This is the runtime this process loaded, not a list of every framework installed on
            // the machine.
            WriteLine(Environment.Version.ToString());
        }

        #endregion
        #endregion
    }
}
