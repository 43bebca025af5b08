using System;
using System.Diagnostics;
using System.IO;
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

        [Test]
        public void KillsRunningProcess()
        {
            // A copy of sleep under a name no other process has.
            string name = "krp" + Process.GetCurrentProcess().Id;
            string program = Path.Combine(Path.GetTempPath(), name);
            File.Copy("/bin/sleep", program, true);
            Process process = Process.Start(program, "60");
            try
            {
                // The kill is asynchronous: under Mono a killed process its parent has not reaped yet
                // still counts as running when the program looks again, so it may answer -3.
                string result = Kill(name + " " + _resultFile);
                Assert.IsTrue(result == "1" || result == "-3", result);
                Assert.IsTrue(process.WaitForExit(5000));
            }
            finally
            {
                if (!process.HasExited)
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
