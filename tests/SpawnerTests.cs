using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using NUnit.Framework;

namespace GalvoTia.Tests
{
    /// <summary>
    /// Runs Spawner4XP and Spawner4Vista with the logs folder set to a temp folder. "The program"
    /// they start is a script that writes a marker file; the live process is a copy of sleep under
    /// a unique name, so the Vista spawner can find it by name.
    /// </summary>
    [TestFixture]
    public class SpawnerTests
    {
        private const string SETTINGS_KEY = @"Software\GalvoTia\";

        private string _root;
        private string _logs;
        private string _script;
        private string _marker;
        private string _connectorName;
        private object _oldLogsDirectory;
        private Process _connector;

        [SetUp]
        public void SetUp()
        {
            _root = Path.Combine(Path.GetTempPath(), "SpawnerTests" + Guid.NewGuid().ToString("N"));
            _logs = Path.Combine(_root, "logs");
            _script = Path.Combine(_root, "program.sh");
            _marker = Path.Combine(_root, "started");
            _connectorName = "conn" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Directory.CreateDirectory(_root);
            File.WriteAllText(_script, "#!/bin/sh\necho started >> \"" + _marker + "\"\n");
            File.Copy("/bin/sleep", Path.Combine(_root, _connectorName));
            Process.Start("chmod", "+x \"" + _script + "\" \"" + Path.Combine(_root, _connectorName) + "\"").WaitForExit();
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SETTINGS_KEY))
            {
                _oldLogsDirectory = key.GetValue("logs_directory");
                key.SetValue("logs_directory", _logs);
            }
        }

        [TearDown]
        public void TearDown()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SETTINGS_KEY))
            {
                if (_oldLogsDirectory == null)
                    key.DeleteValue("logs_directory", false);
                else
                    key.SetValue("logs_directory", _oldLogsDirectory);
            }
            if (_connector != null && !_connector.HasExited)
                _connector.Kill();
            foreach (Process process in Process.GetProcessesByName(_connectorName))
                process.Kill();
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// The pid of a process that has ended (and been reaped).
        /// </summary>
        private static int EndedPid()
        {
            using (Process process = Process.Start("true"))
            {
                process.WaitForExit();
                return process.Id;
            }
        }

        private void StartConnector()
        {
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(_root, _connectorName), "60");
            info.UseShellExecute = false;
            info.WorkingDirectory = _root;
            _connector = Process.Start(info);
        }

        /// <summary>
        /// The program is started once, though ticks (every 100 ms) go on until Main sees its flag.
        /// </summary>
        [Test]
        public void Spawner4XPStartsProgramWhenProcessHasEnded()
        {
            ProgramRunner.Run("Spawner4XP.exe", "\"" + _script + "\" " + EndedPid() + " 100");

            Assert.AreEqual(new string[] { "started" }, File.ReadAllLines(_marker));
            Assert.IsTrue(File.Exists(Path.Combine(_logs, "Spawner4XP.log")));
        }

        /// <summary>
        /// A logs folder that can't be made (here a file) leaves the log unwritten, not the job.
        /// </summary>
        [Test]
        public void Spawner4XPStartsProgramWhenLogCannotBeWritten()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SETTINGS_KEY))
                key.SetValue("logs_directory", _script);

            ProgramRunner.Run("Spawner4XP.exe", "\"" + _script + "\" " + EndedPid());

            Assert.IsTrue(File.Exists(_marker));
        }

        /// <summary>
        /// With a max wait of 0 the first tick kills the live process; a later tick starts the program.
        /// </summary>
        [Test]
        public void Spawner4XPKillsLiveProcessAfterMaxWait()
        {
            StartConnector();

            ProgramRunner.Run("Spawner4XP.exe", "\"" + _script + "\" " + _connector.Id + " 1000 0");

            Assert.IsTrue(_connector.HasExited);
            Assert.IsTrue(File.Exists(_marker));
        }

        /// <summary>
        /// Until the max wait has passed, a live process is left running and the program is not started;
        /// Spawner4Vista is given the live process's name to restart (Spawner4XP ignores it).
        /// </summary>
        [TestCase("Spawner4XP.exe")]
        [TestCase("Spawner4Vista.exe")]
        public void SpawnerLeavesLiveProcessWithinMaxWait(string exeName)
        {
            StartConnector();

            using (Process spawner = ProgramRunner.Start(exeName, "\"" + _script + "\" " + _connector.Id + " 100 1 " + _connectorName))
            {
                Thread.Sleep(1500);
                spawner.Kill();
            }

            Assert.IsFalse(_connector.HasExited);
            Assert.IsFalse(File.Exists(_marker));
        }

        /// <summary>
        /// The program is started once, though ticks (every 100 ms) go on until Main sees its flag.
        /// </summary>
        [Test]
        public void Spawner4VistaStartsProgramWhenProcessHasEnded()
        {
            ProgramRunner.Run("Spawner4Vista.exe", "\"" + _script + "\" " + EndedPid() + " 100");

            Assert.AreEqual(new string[] { "started" }, File.ReadAllLines(_marker));
            Assert.IsTrue(File.Exists(Path.Combine(_logs, "Spawner4Vista.log")));
        }

        /// <summary>
        /// With a max wait of 0 the first tick shuts the named process down and restarts it through
        /// the restart manager stand-in.
        /// </summary>
        [Test]
        public void Spawner4VistaRestartsNamedProcessAfterMaxWait()
        {
            StartConnector();

            ProgramRunner.Run("Spawner4Vista.exe", "\"" + _script + "\" " + _connector.Id + " 2000 0 " + _connectorName);

            Assert.IsTrue(_connector.WaitForExit(5000));
            Process[] restarted = new Process[0];
            for (int i = 0; i < 50 && restarted.Length == 0; i++)
            {
                Thread.Sleep(100);
                restarted = Process.GetProcessesByName(_connectorName);
            }
            Assert.AreEqual(1, restarted.Length);
            Assert.AreNotEqual(_connector.Id, restarted[0].Id);
        }
    }
}
