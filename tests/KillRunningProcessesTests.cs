using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NUnit.Framework;

namespace GalvoTia.Tests
{
    [TestFixture]
    public class KillRunningProcessesTests
    {
        private string _resultFile;

        [SetUp]
        public void SetUp()
        {
            _resultFile = Path.GetTempFileName();
        }

        [TearDown]
        public void TearDown()
        {
            File.Delete(_resultFile);
        }

        private string Kill(string arguments)
        {
            ProgramRunner.Run("KillRunningProcesses.exe", arguments);
            return File.ReadAllText(_resultFile).Trim();
        }

        /// <summary>
        /// The process is a copy of sleep under a name no other process has. Its parent reaps it only
        /// 2 s after it started, so until then the killed process still counts as running, as one
        /// still terminating does.
        /// </summary>
        [Test]
        public void KillsRunningProcess()
        {
            string name = "krp" + Process.GetCurrentProcess().Id;
            string program = Path.Combine(Path.GetTempPath(), name);
            File.Copy("/bin/sleep", program, true);
            Process parent = Process.Start("python3", "-c \"import subprocess, sys, time; p = subprocess.Popen([sys.argv[1], '60']); time.sleep(2); p.wait()\" " + program);
            try
            {
                for (int i = 0; i < 500 && Process.GetProcessesByName(name).Length == 0; i++)
                    Thread.Sleep(10);
                Assert.AreEqual("1", Kill(name + " " + _resultFile));
                Assert.IsTrue(parent.WaitForExit(5000));
            }
            finally
            {
                foreach (Process process in Process.GetProcessesByName(name))
                    process.Kill();
                File.Delete(program);
            }
        }

        [Test]
        public void NoProcessOfThatName()
        {
            Assert.AreEqual("-2", Kill("noSuchProgram " + _resultFile));
        }

        [Test]
        public void WrongNumberOfArguments()
        {
            Assert.AreEqual("-1", Kill("a " + _resultFile + " c"));
        }
    }
}
