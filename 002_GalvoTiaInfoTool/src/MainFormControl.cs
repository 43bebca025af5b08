/*
 * Runs each collector from CollectorsCollection in turn on the calling thread, then packs whatever
 * they left under BaseCollector.TargetDirectory into a zip file in the model's output directory.
 * Progress is reported through OnAdvanceProgressBar, once per collector and once more after
 * zipping. The outcome goes to one of the two callbacks given to CollectAndZip. The Model property
 * must be set before CollectAndZip runs, because ZipIt reads the output directory from it.
 */
using System;
using System.Collections;
using System.IO;
using GalvoTia.InfoTool.Collecters;
using GalvoTia.Utilities.Logger;
using GalvoTia.Utilities.Other;


namespace GalvoTia.InfoTool
{
    internal class MainFormControl
    {
        #region Public events...
        /// <summary>
        /// Removing before adding means a handler subscribed twice is still called only once per
        /// tick.
        /// </summary>
        public event VoidMethod OnAdvanceProgressBar
        {
            add 
            {
                onAdvanceProgressBar -= value;
                onAdvanceProgressBar += value;
            }
            remove
            {
                onAdvanceProgressBar -= value;
            }
        }
        #endregion

        #region Private data members...

        private static readonly ClassName _className = new ClassName("InfoTool.MainFormControl");
        private const string OUTPUT_ZIP_FILE_NAME = "GalvoTia_Diagnostics_Info.zip";

        private VoidMethod onAdvanceProgressBar;

        private MainFormModel model;

        #endregion

        #region C'Tors...

        internal MainFormControl()
        {
        }

        #endregion

        #region API...
        public MainFormModel Model
        {
            get { return model; }
            set { model = value; }
        }

        /// <summary>
        /// An exception thrown by a collector's Collect is written into that collector's output,
        /// and the loop goes on. Any other exception, such as one from Start, Finish or zipping,
        /// stops the run and goes to onFailure with its full text. With no collectors nothing is
        /// zipped, yet onCompleteSuccessfully is still called.
        /// </summary>
        public void CollectAndZip(VoidMethodString onCompleteSuccessfully, VoidMethodString onFailure)
        {
            try
            {
                Logger.LogInfo(_className, "MainFormControl.CollectAndZip called. onCompleteSuccessfully: {0}, onFailure: {1}", onCompleteSuccessfully, onFailure);

                BaseCollector collectorToFinish = null;
                foreach (BaseCollector collector in new CollectorsCollection().ToArray())
                {
                    if (onAdvanceProgressBar != null)
                    {
                        onAdvanceProgressBar();
                    }

                    // Start is called only on the first collector and Finish only on the last one
                    // the loop reached, so the whole run is bracketed by one Start/Finish pair.
                    if (collectorToFinish == null)
                    {
                        collector.Start();
                    }
                    collectorToFinish = collector;

                    try
                    {
                        if (collector.CanCollect)
                        {
                            collector.WriteLine(collector.Title);
                            // Underlines the title with as many dashes as it has characters.
                            collector.WriteLine("----------------------------------------------------------------------------------------------------------------------------------------------".Substring(0, collector.Title.Length));
                            collector.WriteLine();

                            collector.Collect();
                        }
                    }
                    catch (Exception exc)
                    {
                        collector.WriteLine("Got exception while running Collect:");
                        collector.WriteLine(exc.ToString());
                    }
                    finally
                    {
                        collector.WriteLine();
                        collector.WriteLine("--------------------------------------------------------------------");
                        collector.WriteLine();
                    }
                }
                if (collectorToFinish != null)
                {
                    collectorToFinish.Finish();

                    ZipIt();

                    if (onAdvanceProgressBar != null)
                    {
                        onAdvanceProgressBar();
                    }
                }


                if (onCompleteSuccessfully != null)
                {
                    // Only the file name is passed, not its full path in the output directory.
                    onCompleteSuccessfully(OUTPUT_ZIP_FILE_NAME);
                }
            }
            catch (Exception exc)
            {
                Logger.LogException(_className, eLogLevel.ERROR, exc);

                if (onFailure != null)
                {
                    onFailure(exc.ToString());
                }
            }
        }

        #endregion

        #region Private methods...

        private void ZipIt()
        {
            Logger.LogInfo(_className, "MainFormControl.ZipIt called.");

            string[] allFiles;
            // Zipping is skipped when the target directory holds neither files nor subdirectories.
            if ((Directory.GetFiles(BaseCollector.TargetDirectory.FullName).Length + 
                Directory.GetDirectories(BaseCollector.TargetDirectory.FullName).Length) > 0)
            {
                allFiles = (string[])GetAllFiles(BaseCollector.TargetDirectory).ToArray(typeof(string));
                string[] entryNames = new string[allFiles.Length];
                for (int i = 0; i < allFiles.Length; i++)
                {
                    // Entry names are paths relative to the target directory: with root C:\T, the
                    // file C:\T\logs\a.txt becomes the entry logs\a.txt, and the extra 1 drops the
                    // separator.
                    entryNames[i] = allFiles[i].Substring(BaseCollector.TargetDirectory.FullName.Length + 1);
                }

                ArchiveManager.Instance.CompressFiles(allFiles, entryNames, Path.Combine(model.OutputDirectory, OUTPUT_ZIP_FILE_NAME), 6);
            }
        }

        /// <summary>
        /// Returns the full paths of all files under the directory, its own files first and then
        /// each subdirectory's files, depth first.
        /// </summary>
        private ArrayList GetAllFiles(DirectoryInfo rootDirectoryInfo)
        {
            Logger.LogInfo(_className, "MainFormControl.GetAllFiles called. rootDirectoryInfo: {0}", rootDirectoryInfo);

            ArrayList list = new ArrayList();
            foreach (FileInfo fileInfo in rootDirectoryInfo.GetFiles())
            {
                list.Add(fileInfo.FullName);
            }
            foreach (DirectoryInfo di in rootDirectoryInfo.GetDirectories())
            {
                list.AddRange(GetAllFiles(di));
            }

            return list;
        }


        #endregion
    }
}
