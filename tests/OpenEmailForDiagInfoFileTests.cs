/*
 * Runs OpenEmailForDiagInfoFile.exe with the zip name and checks the mailto URL it asks rundll32
 * to open. By default the URL carries a subject and a body; when the registered mailto handler is
 * one particular mail client's command line, it carries only a body.
 */
using System;
using Microsoft.Win32;
using NUnit.Framework;

namespace GalvoTia.Tests
{
    /// <summary>
    /// Needs stubs/bin on PATH: its rundll32.exe prints the URL it is asked to open.
    /// </summary>
    [TestFixture]
    public class OpenEmailForDiagInfoFileTests
    {
        /// <summary>
        /// Under HKEY_CLASSES_ROOT; the default value of this key is the command the mailto handler
        /// runs.
        /// </summary>
        private const string MAILTO_COMMAND = @"mailto\shell\open\command";

        [Test]
        public void OpensMailToSupportNamingTheFile()
        {
            string url = ProgramRunner.Run("OpenEmailForDiagInfoFile.exe", "GalvoTia_Diagnostics_Info.zip");
            // Spaces in the subject are percent-encoded as %20.
            StringAssert.StartsWith("mailto:support@vendor.example?subject=GalvoTia%20Diagnostics%20Information&body=", url);
            StringAssert.Contains("GalvoTia_Diagnostics_Info.zip", url);
        }

        [Test]
        public void EudoraGetsNoSubject()
        {
            // Sets the key's default (unnamed) value to that client's command line.
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(MAILTO_COMMAND))
                key.SetValue(string.Empty, @"C:\Program Files\Qualcomm\Eudora\EUDORA.EXE /m %1");
            try
            {
                string url = ProgramRunner.Run("OpenEmailForDiagInfoFile.exe", "GalvoTia_Diagnostics_Info.zip");
                StringAssert.StartsWith("mailto:support@vendor.example?body=", url);
                StringAssert.DoesNotContain("subject=", url);
            }
            finally
            {
                // Removes the whole mailto tree, whatever it held before the test.
                Registry.ClassesRoot.DeleteSubKeyTree("mailto");
            }
        }
    }
}
