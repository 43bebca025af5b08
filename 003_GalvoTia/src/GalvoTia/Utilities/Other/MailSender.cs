/*
 * Opens the user's mail client on a new message by building a mailto link and passing it to the
 * shell through rundll32 and url.dll. Before building the link, it reads the registered mailto
 * command from the registry through RegistryManager. If that command contains "eudora.exe", the
 * subject is left out of the link. GetDiagToolBody is static and supplies the body text for a
 * diagnostics message.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace GalvoTia.Utilities.Other
{
    public class MailSender
    {
        public const string SUPPORT_AT_GALVOTIA_DOT_COM = "support@vendor.example";
        public const string DIAG_TOOL_SUBJECT = "GalvoTia Diagnostics Information";

        /// <summary>
        /// Created on first use by Instance. The class has no fields besides this one, so every
        /// caller shares an object with no state.
        /// </summary>
        private static MailSender instance;

        private MailSender()
        {
        }

        public static MailSender Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each creating one.
                if (instance==null)
                {
                    lock (typeof (MailSender))
                    {
                        if (instance==null)
                        {
                            instance = new MailSender();
                        }
                    }
                }
                return instance;
            }
        }

        // ShowNewEMail always creates a new mail-message for the specified
        // recipient, and opens the new mail window.
        public void ShowNewEMail(string to, string subject, string body)
        {
            // The subject and body are percent-encoded, each line feed doubled; the address goes
            // into the link as it stands.
            string url;

            // Reads the unnamed default value of HKEY_CLASSES_ROOT\mailto\shell\open\command, the
            // command line registered for mailto links. This overload returns null when the key or
            // value is missing or the read throws.
            object o = RegistryManager.Instance.GetValue(RegistryManager.eCategory.ClassesRoot, 
                @"mailto\shell\open\command", string.Empty);
            // A null or non-string value falls through to the general branch. The comparison
            // lowercases the command, so any casing of the executable name matches.
            if (o!=null && (o.GetType() == typeof(string))
                && (o as string).ToLower().IndexOf("eudora.exe") > -1)
            {
                // Eudora - do not decode UTF-8 characters.
                url = "mailto:" + to + "?body=" + Uri.EscapeDataString(body).Replace("%0A","%0A%0A");
            }
            else
            {
                // ALL OTHER EMAIL CLIENTS!
                url = "mailto:" + to + "?subject="+Uri.EscapeDataString(subject)+"&body=" + Uri.EscapeDataString(body).Replace("%0A","%0A%0A");
            }

            // FileProtocolHandler hands the URL to whatever program is registered for its scheme.
            // For example, to "a@b", subject "Hi there" and body "x\ny" give
            // "mailto:a@b?subject=Hi%20there&body=x%0A%0Ay".
            Process process = new Process ();
            process.StartInfo.FileName = "rundll32.exe";
            process.StartInfo.Arguments = "url.dll,FileProtocolHandler " + url;
            process.StartInfo.UseShellExecute = true;
            process.Start();
        }

        /// <summary>
        /// Inserts the file name as given, so an empty name yields "drag the file ''".
        /// </summary>
        public static string GetDiagToolBody(string outputFileName)
        {
            return "Please drag the file '" + outputFileName + "' from your desktop" +
                " to this email.  Next, add any additional comments that might help us improve GalvoTia.\n" +
                "You can also upload the file to the GalvoTia drop box, if the file is" +
                " too large, or if you prefer not to use email:\n" +
                "http://dropbox.vendor.example/upload\n" +
                "Thanks,\nGalvoTia Support.";
        }

    }
}
