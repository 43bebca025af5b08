/*
 * Holds the two run options Main takes from the command line: whether the tool runs without
 * showing its window, and the directory the zip file is written to. By default the window is shown
 * and output goes to the user's desktop directory.
 */
using System;


namespace GalvoTia.InfoTool
{
	internal class MainFormModel
    {
        #region Private data members...

        private bool isInvisibleMode;
        private string outputDirectory;

        #endregion

        #region C'Tors...

        public MainFormModel()
        {
            isInvisibleMode = false;
            outputDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        }

        #endregion

        #region API...

        public bool IsInvisibleMode
        {
            get { return isInvisibleMode; }
            set { isInvisibleMode = value; }
        }

        public string OutputDirectory
        {
            get { return outputDirectory; }
            set { outputDirectory = value; }
        }

        #endregion
    }
}
