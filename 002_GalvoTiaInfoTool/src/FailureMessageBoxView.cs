/*
 * Shows why the diagnostics collection failed and lets the user send that reason by e-mail. The
 * reason given to the constructor is kept in a field, shown in a read-only text box and reused as
 * the e-mail body when E-mail is clicked. The dialog then closes whether or not the e-mail could
 * be prepared.
 */
using System;
using System.Windows.Forms;
using GalvoTia.Utilities.Logger;
using GalvoTia.Utilities.Other;


namespace GalvoTia.InfoTool
{
    /// <summary>
    /// Tells that the collection failed, shows why and offers to e-mail the reason to support.
    /// </summary>
    internal class FailureMessageBoxView : Form
    {
        #region Private data members...

        private static readonly ClassName _className = new ClassName("InfoTool.FailureMessageBoxView");

        private Label _label;
        private TextBox _textBoxReason;
        private Button _buttonEMail;
        private Button _buttonClose;
        private FailureMessageBoxModel _model = new FailureMessageBoxModel();
        private string _failReason;

        #endregion

        #region C'Tors...

        internal FailureMessageBoxView(string failReason)
        {
            Logger.LogInfo(_className, "FailureMessageBoxView.FailureMessageBoxView called. failReason: {0}", failReason);

            // Must be set before InitializeComponent, which copies it into the text box; set
            // afterwards, the box would stay empty.
            _failReason = failReason;
            InitializeComponent();
        }

        #endregion

        #region InitializeComponent...
        private void InitializeComponent()
        {
            this._label = new System.Windows.Forms.Label();
            this._textBoxReason = new System.Windows.Forms.TextBox();
            this._buttonEMail = new System.Windows.Forms.Button();
            this._buttonClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _label
            // 
            this._label.Location = new System.Drawing.Point(8, 16);
            this._label.Size = new System.Drawing.Size(360, 32);
            this._label.Text = "The Diagnostics Tool failed. Please e-mail the reason below to GalvoTia Support.";
            // 
            // _textBoxReason
            // 
            this._textBoxReason.Location = new System.Drawing.Point(8, 48);
            this._textBoxReason.Multiline = true;
            this._textBoxReason.ReadOnly = true;
            this._textBoxReason.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._textBoxReason.Size = new System.Drawing.Size(360, 96);
            this._textBoxReason.TabStop = false;
            this._textBoxReason.Text = _failReason;
            // 
            // _buttonEMail
            // 
            this._buttonEMail.Location = new System.Drawing.Point(192, 152);
            this._buttonEMail.TabIndex = 0;
            this._buttonEMail.Text = "E-mail";
            this._buttonEMail.Click += new System.EventHandler(this.OnButtonEMailClick);
            // 
            // _buttonClose
            // 
            this._buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._buttonClose.Location = new System.Drawing.Point(288, 152);
            this._buttonClose.TabIndex = 1;
            this._buttonClose.Text = "Close";
            // 
            // FailureMessageBoxView
            // 
            this.AcceptButton = this._buttonEMail;
            this.CancelButton = this._buttonClose;
            this.ClientSize = new System.Drawing.Size(378, 184);
            this.Controls.Add(this._label);
            this.Controls.Add(this._textBoxReason);
            this.Controls.Add(this._buttonEMail);
            this.Controls.Add(this._buttonClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "GalvoTia Diagnostics Tool - Failed";
            this.ResumeLayout(false);
        }
        #endregion

        #region Event handler...

        private void OnButtonEMailClick(object sender, EventArgs e)
        {
            try
            {
                Logger.LogInfo(_className, "FailureMessageBoxView.OnButtonEMailClick. sender: {0}, e: {1}", sender, e);
                _model.ShowNewEMail(MailSender.SUPPORT_AT_GALVOTIA_DOT_COM, MailSender.DIAG_TOOL_SUBJECT, _failReason);
            }
            catch (Exception exc)
            {
                Logger.LogException(_className, eLogLevel.ERROR, exc);
            }
            // Runs after the catch too, so a failure to open the e-mail is only logged and the
            // dialog still closes.
            Close();
        }

        #endregion
    }
}
