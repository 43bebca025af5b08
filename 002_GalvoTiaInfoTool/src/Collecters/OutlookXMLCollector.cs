/*
 * Copies the .xml files directly inside the current user's roaming Microsoft\Outlook folder into
 * an "OutlookXMLFiles" folder under the report directory. The default Copy action leaves the
 * originals in place.
 */
#region Using Directives

using System;
using System.IO;

#endregion
namespace GalvoTia.InfoTool.Collecters
{
    #region OutlookXMLCollector (CLASS)
    internal class OutlookXMLCollector : DirectoryCollector
    {
    
        #region Constructor
        public OutlookXMLCollector()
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
            get { return "Outlook XML files"; }
        }
        #endregion        
        #endregion


        #region Methods
        #region Internal

        internal override void Collect()
        {
            // ApplicationData is the roaming profile folder of the user running the tool, so other
            // users' files are not seen.
            string outlookDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Outlook");
            string xmlTargetPath = Path.Combine(TargetDirectory.ToString(), "OutlookXMLFiles");

            Collect(outlookDataPath, xmlTargetPath, ".xml");           
        }

        #endregion
        #endregion
    }
    #endregion
}
