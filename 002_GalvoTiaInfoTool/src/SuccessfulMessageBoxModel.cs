/*
 * Logs the recipient, subject and body of a success message and passes them to the shared
 * MailSender instance to open a new e-mail; like FailureMessageBoxModel, it holds no state.
 */
using GalvoTia.Utilities.Logger;
using GalvoTia.Utilities.Other;


namespace GalvoTia.InfoTool
{
    internal class SuccessfulMessageBoxModel
    {
        #region Private data members...

        private static readonly ClassName _className = new ClassName("InfoTool.SuccessfulMessageBoxModel");

        #endregion

        #region C'Tors...
        public SuccessfulMessageBoxModel()
        {
        }
        #endregion

        #region API...

        internal void ShowNewEMail(string to, string subject, string body)
        {
            Logger.LogInfo(_className, "SuccessfulMessageBoxModel.ShowNewEMail called. to: {0}, subject: {1}, body: {2}", to, subject, body);

            MailSender.Instance.ShowNewEMail(to, subject, body);
        }
        
        #endregion
    }
}
