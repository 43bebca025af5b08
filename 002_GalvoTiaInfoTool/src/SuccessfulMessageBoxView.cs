/*
 * Reports where the diagnostics file was written and lets the user send it by e-mail. The file
 * name given to the constructor is built into the label text and passed to
 * MailSender.GetDiagToolBody to form the e-mail body when E-mail is clicked. Enter triggers E-mail
 * and Escape triggers Close, through AcceptButton and CancelButton.
 */
using System;
using System.Windows.Forms;
using GalvoTia.Utilities.Logger;
using GalvoTia.Utilities.Other;


namespace GalvoTia.InfoTool
{
    /// <summary>
    /// Tells that the diagnostics file was written and offers to e-mail it to support.
    /// </summary>
    internal class SuccessfulMessageBoxView : Form
    {
        #region Private data members...

        private static readonly ClassName _className = new ClassName("InfoTool.SuccessfulMessageBoxView");

        private Label _label;
        private Button _buttonEMail;
        private Button _buttonClose;
        private SuccessfulMessageBoxModel _model = new SuccessfulMessageBoxModel();
        private string _outputFileName;

        #endregion

        #region C'Tors...

        internal SuccessfulMessageBoxView(string outputFileName)
        {
            Logger.LogInfo(_className, "SuccessfulMessageBoxView.SuccessfulMessageBoxView called. outputFileName: {0}", outputFileName);

            // Set before InitializeComponent, which concatenates it into the label; a null name
            // just shows as empty quotes.
            _outputFileName = outputFileName;
            InitializeComponent();
        }

        #endregion

        #region InitializeComponent...
        private void InitializeComponent()
        {
            this._label = new System.Windows.Forms.Label();
            this._buttonEMail = new System.Windows.Forms.Button();
            this._buttonClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _label
            // 
            this._label.Location = new System.Drawing.Point(8, 16);
            this._label.Size = new System.Drawing.Size(360, 48);
            this._label.Text = "The diagnostics information was saved to '" + _outputFileName + "'. " +
                "Please e-mail it to GalvoTia Support.";
            // 
            // _buttonEMail
            // 
            this._buttonEMail.Location = new System.Drawing.Point(192, 72);
            this._buttonEMail.TabIndex = 0;
            this._buttonEMail.Text = "E-mail";
            this._buttonEMail.Click += new System.EventHandler(this.OnButtonEMailClick);
            // 
            // _buttonClose
            // 
            this._buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._buttonClose.Location = new System.Drawing.Point(288, 72);
            this._buttonClose.TabIndex = 1;
            this._buttonClose.Text = "Close";
            // 
            // SuccessfulMessageBoxView
            // 
            this.AcceptButton = this._buttonEMail;
            this.CancelButton = this._buttonClose;
            this.ClientSize = new System.Drawing.Size(378, 104);
            this.Controls.Add(this._label);
            this.Controls.Add(this._buttonEMail);
            this.Controls.Add(this._buttonClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "GalvoTia Diagnostics Tool - Done";
            this.ResumeLayout(false);
        }
        #endregion

        #region Event handler...

        private void OnButtonEMailClick(object sender, EventArgs e)
        {
            try
            {
                Logger.LogInfo(_className, "SuccessfulMessageBoxView.OnButtonEMailClick. sender: {0}, e: {1}", sender, e);
                _model.ShowNewEMail(MailSender.SUPPORT_AT_GALVOTIA_DOT_COM, MailSender.DIAG_TOOL_SUBJECT, MailSender.GetDiagToolBody(_outputFileName));
            }
            catch (Exception exc)
            {
                Logger.LogException(_className, eLogLevel.ERROR, exc);
            }
            // Reached after the catch as well, so the dialog closes even when the e-mail could not
            // be prepared, with the exception only logged.
            Close();
        }

        #endregion
    }
}
