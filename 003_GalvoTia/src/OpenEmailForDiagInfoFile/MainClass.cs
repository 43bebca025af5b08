/*
 * A console entry point that opens a support email about a diagnostics file named by the first
 * argument.
 */
using System;
using GalvoTia.Utilities.Other;

namespace OpenEmailForDiagInfoFile
{
    public class MainClass
    {
        [STAThread]
        static void Main(string[] args)
        {
            // With no arguments the name is empty.
            string outputFileName = args!=null&&args.Length>0?args[0]:String.Empty;
            string body = MailSender.GetDiagToolBody(outputFileName);
            MailSender.Instance.ShowNewEMail(MailSender.SUPPORT_AT_GALVOTIA_DOT_COM, MailSender.DIAG_TOOL_SUBJECT, body);
        }
    }
}
