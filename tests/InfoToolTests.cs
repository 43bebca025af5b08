/*
 * Tests the diagnostics info tool in three ways: it calls the form controller's CollectAndZip in
 * process, runs the built InfoTool.exe headless under xvfb-run, and runs a single directory
 * collector directly. Each test starts from a fresh temp tree in which every file holds its own
 * relative path. The machine settings point at that tree, so results can be checked by file name
 * in the output folder, the logs folder or the zip. The fixture setup must run before SetUp,
 * because SetUp uses the paths it computes. The fixture teardown removes the settings values,
 * restores TEMP and deletes the tree.
 */
using System;
using System.Diagnostics;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using NUnit.Framework;
using GalvoTia.InfoTool;
using GalvoTia.InfoTool.Collecters;

namespace GalvoTia.Tests
{
    /// <summary>
    /// Points the machine settings at temp folders before each test and TEMP (the work folder) at
    /// another. Runs the program under xvfb-run.
    /// </summary>
    [TestFixture]
    public class InfoToolTests
    {
        /// <summary>
        /// Opened under HKEY_LOCAL_MACHINE; CreateSubKey opens the key if it already exists, so
        /// SetUp writes and teardown clears the same key.
        /// </summary>
        private const string SETTINGS_KEY = @"Software\GalvoTia\";
        private const string ZIP_FILE_NAME = "GalvoTia_Diagnostics_Info.zip";
        /// <summary>
        /// These are the four values SetUp writes; teardown deletes exactly these, passing false so
        /// that a value already missing raises no error.
        /// </summary>
        private static readonly string[] SETTINGS = { "bin_path", "resources_rel_path", "crash_dumps_path", "logs_directory" };

        private string _root;
        private string _bin;
        private string _logs;
        private string _output;
        private string _work;
        private string _oldTemp;
        private string _outputFileName;
        private string _failReason;

        [TestFixtureSetUp]
        public void TestFixtureSetUp()
        {
            // The process id in the name keeps two test runs at once from sharing one tree.
            _root = Path.Combine(Path.GetTempPath(), "InfoToolTests" + Process.GetCurrentProcess().Id);
            _bin = Path.Combine(_root, "bin");
            _logs = Path.Combine(_root, "logs");
            _output = Path.Combine(_root, "output");
            _work = Path.Combine(_root, "work");
            // The old TEMP is saved so teardown can restore it; RunInfoTool sets TEMP for the
            // child process separately.
            _oldTemp = Environment.GetEnvironmentVariable("TEMP");
            Environment.SetEnvironmentVariable("TEMP", _work);
        }

        [TestFixtureTearDown]
        public void TestFixtureTearDown()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SETTINGS_KEY))
            {
                foreach (string name in SETTINGS)
                    key.DeleteValue(name, false);
            }
            Environment.SetEnvironmentVariable("TEMP", _oldTemp);
            Directory.Delete(_root, true);
        }

        [SetUp]
        public void SetUp()
        {
            // Deleting and recreating the whole tree gives each test the same files, including
            // ones a previous test removed, such as a.log, or added, such as the zip.
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
            Directory.CreateDirectory(Path.Combine(_bin, "Resources"));
            Directory.CreateDirectory(_logs);
            Directory.CreateDirectory(_output);
            Directory.CreateDirectory(_work);
            // Each file's content is its own relative path, e.g. bin/App.config holds
            // "bin/App.config"; the two config files differ only in the case of their extension.
            foreach (string file in new string[] { "logs/a.log", "bin/App.config", "bin/Other.CONFIG", "bin/Setup.txt", "bin/Redemption.log", "bin/Program.dll", "bin/Resources/Strings.xml" })
                File.WriteAllText(Path.Combine(_root, file), file);
            // Cleared because CollectAndZip sets them only through its callbacks.
            _outputFileName = null;
            _failReason = null;
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SETTINGS_KEY))
            {
                key.SetValue("bin_path", _bin);
                key.SetValue("resources_rel_path", "Resources");
                // This crash dumps folder is not created.
                key.SetValue("crash_dumps_path", Path.Combine(_root, "CrashDumps"));
                key.SetValue("logs_directory", _logs);
            }
        }

        /// <summary>
        /// Calls CollectAndZip the way MainFormView does: through BeginInvoke with both callbacks.
        /// </summary>
        private void CollectAndZip(string outputDirectory)
        {
            MainFormModel model = new MainFormModel();
            model.OutputDirectory = outputDirectory;
            MainFormControl control = new MainFormControl();
            control.Model = model;
            VoidMethodDelegateDelegate doneTask = new VoidMethodDelegateDelegate(control.CollectAndZip);
            // EndInvoke blocks until CollectAndZip returns, so whichever callback it called has
            // set its field before the test asserts.
            doneTask.EndInvoke(doneTask.BeginInvoke(delegate(string name) { _outputFileName = name; }, delegate(string reason) { _failReason = reason; }, null, null));
        }

        private void RunInfoTool(string arguments)
        {
            // -a picks a free display number and -s passes -noreset to the X server, so the form
            // can be created without a real display.
            ProcessStartInfo info = new ProcessStartInfo("xvfb-run", "-a -s -noreset mono \"" + Path.Combine(ProgramRunner.BuildDirectory, "InfoTool.exe") + "\" " + arguments);
            info.UseShellExecute = false;
            info.EnvironmentVariables["TEMP"] = _work;
            using (Process process = Process.Start(info))
            {
                // Two minutes; on timeout the process is killed before the test fails, so it does
                // not outlive the test.
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                    Assert.Fail("InfoTool did not exit");
                }
            }
        }

        /// <summary>
        /// Runs one collector's DirectoryCollector.Collect into the work folder and returns the report.
        /// </summary>
        private string CollectDirectory(string sourcePath, string extension)
        {
            // The collector is started before Collect and finished before its report file is read.
            DirectoryCollector collector = new ResourceCollector();
            collector.Start();
            collector.Collect(sourcePath, Path.Combine(BaseCollector.TargetDirectory.FullName, "Copied"), extension);
            collector.Finish();
            return File.ReadAllText(Path.Combine(BaseCollector.TargetDirectory.FullName, "GeneralInformation.txt"));
        }

        private string[] CopiedFiles()
        {
            // Top-level files only, reduced to names so they can be compared without the target
            // folder path.
            string[] files = Directory.GetFiles(Path.Combine(BaseCollector.TargetDirectory.FullName, "Copied"));
            for (int i = 0; i < files.Length; i++)
                files[i] = Path.GetFileName(files[i]);
            return files;
        }

        [Test]
        public void CollectAndZipWritesZipAndReportsSuccess()
        {
            CollectAndZip(_output);

            Assert.IsNull(_failReason);
            Assert.AreEqual(ZIP_FILE_NAME, _outputFileName);
            using (ZipFile zip = new ZipFile(Path.Combine(_output, ZIP_FILE_NAME)))
            {
                // Each source file is expected under its own folder in the zip, e.g. logs/a.log as
                // Logs/a.log.
                foreach (string entry in new string[] { "Logs/a.log", "Connector Config Files/App.config", "InstallerLogs/Setup.txt", "RedemptionLogs/Redemption.log", "Resources/Strings.xml" })
                    Assert.IsNotNull(zip.GetEntry(entry), entry);
                string report = new StreamReader(zip.GetInputStream(zip.GetEntry("GeneralInformation.txt"))).ReadToEnd();
                // Every collector in the collection must have written its title into the report.
                foreach (BaseCollector collector in new CollectorsCollection().ToArray())
                    StringAssert.Contains(collector.Title, report);
            }
        }

        [Test]
        public void CollectAndZipReportsFailureWhenZipCannotBeWritten()
        {
            // This folder is never created, so writing the zip fails; the failure callback must
            // run and the success callback must not.
            CollectAndZip(Path.Combine(_root, "missing"));

            Assert.IsNull(_outputFileName);
            StringAssert.Contains(ZIP_FILE_NAME, _failReason);
        }

        [Test]
        public void InvisibleRunWritesZipIntoLogsFolderAndExits()
        {
            RunInfoTool("-invisible -output_to_logs_dir");

            Assert.IsTrue(File.Exists(Path.Combine(_logs, ZIP_FILE_NAME)));
            // Without -remove_log_files the original log stays beside the zip.
            Assert.IsTrue(File.Exists(Path.Combine(_logs, "a.log")));
        }

        [Test]
        public void RemoveLogFilesDeletesCopiedLogs()
        {
            RunInfoTool("-invisible -output_to_logs_dir -remove_log_files");

            // The log must be in the archive and also gone from the logs folder.
            using (ZipFile zip = new ZipFile(Path.Combine(_logs, ZIP_FILE_NAME)))
                Assert.IsNotNull(zip.GetEntry("Logs/a.log"));
            Assert.IsFalse(File.Exists(Path.Combine(_logs, "a.log")));
        }

        [Test]
        public void DirectoryCollectorCopiesOnlyGivenExtensionInAnyCase()
        {
            CollectDirectory(_bin, ".Config");

            // The extension ".Config" matches both .config and .CONFIG; Setup.txt, Redemption.log
            // and Program.dll are skipped.
            CollectionAssert.AreEquivalent(new string[] { "App.config", "Other.CONFIG" }, CopiedFiles());
        }

        [Test]
        public void DirectoryCollectorCopiesAllFilesWithoutExtension()
        {
            CollectDirectory(_bin, null);

            // With no extension every top-level file is copied: five here, and the file in the
            // Resources subfolder is counted on neither side.
            Assert.AreEqual(Directory.GetFiles(_bin).Length, CopiedFiles().Length);
        }

        [Test]
        public void DirectoryCollectorReportsMissingFolder()
        {
            StringAssert.Contains("does not exist.", CollectDirectory(Path.Combine(_root, "missing"), null));
        }

        [Test]
        public void DirectoryCollectorReportsEmptyFolder()
        {
            // SetUp creates the output folder empty.
            StringAssert.Contains("is empty.", CollectDirectory(_output, null));
        }
    }
}
