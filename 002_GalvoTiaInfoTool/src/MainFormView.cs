/*
 * Provides the tool's window and entry point. Main reads command-line switches into a
 * MainFormModel and shows the form built from it. Pressing Run, or loading the form in invisible
 * mode, starts MainFormControl.CollectAndZip on a thread-pool thread through an asynchronous
 * delegate call. Progress ticks and the success and failure callbacks arrive on that worker thread
 * and are marshalled back to the UI thread with BeginInvoke before they touch any control. Success
 * always ends the application, while failure in visible mode shows a dialog and lets the user try
 * again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GalvoTia.InfoTool.Collecters;
using GalvoTia.Utilities.Configuration;
using GalvoTia.Utilities.Logger;


namespace GalvoTia.InfoTool
{
    internal class MainFormView : Form
    {
        #region Private data members...

        private static readonly ClassName _className = new ClassName("InfoTool.MainFormView");
        /// <summary>
        /// Switches are compared after trimming and lower-casing, so -Invisible matches as well.
        /// </summary>
        private const string COMMAND_LINE_INVISIBLE = "-invisible";
        private const string COMMAND_LINE_OUTPUT_TO_LOGS_DIR = "-output_to_logs_dir";
        private const string COMMAND_LINE_OUTPUT_TO_BIN_DIR = "-output_to_bin_dir";
        private const string COMMAND_LINE_REMOVE_LOG_FILES = "-remove_log_files";

        private Button _buttonRun;
        private Button _buttonExit;
        private Label _label1;
        private ProgressBar _progressBar;
        private Label _label3;
        private Label _label2;
        private MainFormControl _control;
        private MainFormModel _model;
        private System.ComponentModel.Container _components = null;

        #endregion

        #region C'Tors...

        internal MainFormView()
        {
            Logger.LogInfo(_className, "MainFormView.MainFormView() called");

            InitializeComponent();

            // update my control
            _control = new MainFormControl();
            // The bar gets one tick per collector plus one after zipping: with five collectors the
            // maximum is 6, and the bar ends full.
            _progressBar.Maximum = new CollectorsCollection().ToArray().Length + 1;
            _control.OnAdvanceProgressBar += new VoidMethod(OnProgressBarTick);
        }

        /// <summary>
        /// Main builds the form through this constructor, which first runs the parameterless one to
        /// create the controls and then hands the model to both the view and the control; without
        /// it _model stays null.
        /// </summary>
        private MainFormView(MainFormModel model) : this()
        {
            Logger.LogInfo(_className, "MainFormView.MainFormView(MainFormModel) called. _model: {0}", model);

            _model = model;
            _control.Model = model; // update my control with model

            // update my view
            if (model.IsInvisibleMode)
            {
                Icon = null;
                SetText(String.Empty);
                ShowInTaskbar = false;
                WindowState = FormWindowState.Minimized;
                FormBorderStyle = FormBorderStyle.None;
                ControlBox = false;
            }
        }

        #endregion

        #region Dispose...

        /// <summary>
        /// Disposes the component container, if any, only on an explicit dispose, then lets Form
        /// release the rest.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( _components != null )
                    _components.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion

        #region InitializeComponent...
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainFormView));
            this._buttonRun = new System.Windows.Forms.Button();
            this._buttonExit = new System.Windows.Forms.Button();
            this._label1 = new System.Windows.Forms.Label();
            this._progressBar = new System.Windows.Forms.ProgressBar();
            this._label3 = new System.Windows.Forms.Label();
            this._label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _buttonRun
            // 
            this._buttonRun.Location = new System.Drawing.Point(192, 192);
            this._buttonRun.Name = "_buttonRun";
            this._buttonRun.TabIndex = 4;
            this._buttonRun.Text = "Run";
            this._buttonRun.Click += new System.EventHandler(this.OnButtonRunClick);
            // 
            // _buttonExit
            // 
            this._buttonExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._buttonExit.Location = new System.Drawing.Point(288, 192);
            this._buttonExit.Name = "_buttonExit";
            this._buttonExit.TabIndex = 5;
            this._buttonExit.Text = "Exit";
            this._buttonExit.Click += new System.EventHandler(this.OnButtonExitClick);
            // 
            // _label1
            // 
            this._label1.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this._label1.Location = new System.Drawing.Point(8, 24);
            this._label1.Name = "_label1";
            this._label1.Size = new System.Drawing.Size(360, 48);
            this._label1.TabIndex = 0;
            this._label1.Text = "The GalvoTia Diagnostics Tool will collect helpful data from your system that y" +
                "ou can send to GalvoTia Support for troubleshooting.";
            // 
            // _progressBar
            // 
            this._progressBar.Location = new System.Drawing.Point(8, 144);
            this._progressBar.Name = "_progressBar";
            this._progressBar.Size = new System.Drawing.Size(360, 23);
            this._progressBar.Step = 1;
            this._progressBar.TabIndex = 3;
            // 
            // _label3
            // 
            this._label3.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this._label3.Location = new System.Drawing.Point(8, 104);
            this._label3.Name = "_label3";
            this._label3.Size = new System.Drawing.Size(360, 24);
            this._label3.TabIndex = 2;
            this._label3.Text = "Please click the \'Run\' button to begin.";
            // 
            // _label2
            // 
            this._label2.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this._label2.Location = new System.Drawing.Point(8, 72);
            this._label2.Name = "_label2";
            this._label2.Size = new System.Drawing.Size(360, 32);
            this._label2.TabIndex = 1;
            this._label2.Text = "The Diagnostics Tool does not collect sensitive information such as email address" +
                "es or email content.";
            // 
            // MainFormView
            // 
            this.AcceptButton = this._buttonRun;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this._buttonExit;
            this.ClientSize = new System.Drawing.Size(378, 232);
            this.Controls.Add(this._label2);
            this.Controls.Add(this._label3);
            this.Controls.Add(this._progressBar);
            this.Controls.Add(this._label1);
            this.Controls.Add(this._buttonExit);
            this.Controls.Add(this._buttonRun);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainFormView";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "GalvoTia Connector for Outlook - Diagnostics Tool";
            this.Load += new System.EventHandler(this.OnMainFormViewLoad);
            this.ResumeLayout(false);

        }
        #endregion

        #region SetText...

        private void SetText(string str)
        {
            Text = str;
        }
        #endregion

        #region Main...

        [STAThread]
        static void Main(string [] args)
        {
            try
            {
                // Initializing the logger first lets the catch below log any failure from parsing
                // or from running the form.
                Logger.Initialize("InfoTool", eFileCreationMode.AppendIfExists);
                Logger.LogInfo(_className, "MainFormView.Main called");
                MainFormModel model = new MainFormModel();
                
                // look into command line
                if (args != null && args.Length > 0)
                {
                    // Arguments are taken in order and unknown ones are ignored, so when both
                    // output switches appear the later one decides the directory.
                    foreach (string arg in args)
                    {
                        if (arg != null)
                        {
                            string parsedArg = arg.ToLower().Trim();

                            // Is Invisible
                            if (parsedArg.Equals(COMMAND_LINE_INVISIBLE.ToLower()))
                            {
                                model.IsInvisibleMode = true;
                            }

                            // OutputToLogsDir
                            else if (parsedArg.Equals(COMMAND_LINE_OUTPUT_TO_LOGS_DIR.ToLower()))
                            {
                                model.OutputDirectory = CurrentLocalMachineSettings.Instance.LocalMachineSettings.LoggerSettings.LogsDirectory;
                            }

                            // OutputToBinDir
                            else if (parsedArg.Equals(COMMAND_LINE_OUTPUT_TO_BIN_DIR.ToLower()))
                            {
                                model.OutputDirectory = CurrentLocalMachineSettings.Instance.LocalMachineSettings.BinPath;
                            }

                            // Remove log files...
                            else if (parsedArg.Equals(COMMAND_LINE_REMOVE_LOG_FILES.ToLower()))
                            {
                                // LogsCollectionAction is set on the type, not on an instance, so
                                // it is in place before the collectors are created for the run.
                                LogsCollector.LogsCollectionAction = DirectoryCollector.eDirectoryCollectorAction.CopyAndRemoveFiles;
                            }
                        }
                    }
                }


                // Runs the message loop until the form closes or Application.Exit is called.
                Application.Run(new MainFormView(model));
            }
            catch (Exception exc)
            {
                Logger.LogException(_className, eLogLevel.ERROR, exc);
            }
        }
        #endregion

        #region OnCompleteSuccessfully...

        private void OnCompleteSuccessfully(string outputFileName)
        {
            try
            {
                Logger.LogInfo(_className, "MainFormView.OnCompleteSuccessfully. outputFileName: {0}", outputFileName);

                // This is called from the worker thread. The call is queued to the UI thread and
                // the worker returns at once, so the dialog is shown there.
                if (InvokeRequired)
                {
                    BeginInvoke(new VoidMethodString(OnCompleteSuccessfully), new object[]{outputFileName});
                }
                else
                {
                    if (!_model.IsInvisibleMode)
                    {
                        SuccessfulMessageBoxView smb = new SuccessfulMessageBoxView(outputFileName);
                        smb.ShowDialog();
                        smb.Dispose();
                    }

                    // The application exits after a success in either mode, once the dialog is
                    // closed in visible mode.
                    Application.Exit();
                }
            }
            catch (Exception exc)
            {
                Logger.LogException(_className, eLogLevel.ERROR, exc);
            }
        }
        #endregion

        #region OnFailure...

        private void OnFailure(string failReason)
        {
            try
            {
                Logger.LogInfo(_className, "MainFormView.OnFailure. failReason: {0}", failReason);

                if (InvokeRequired)
                {
                    BeginInvoke(new VoidMethodString(OnFailure), new object[]{failReason});
                }
                else
                {
                    // In visible mode the buttons disabled by OnButtonRunClick are enabled again
                    // for a retry or exit; in invisible mode the tool simply exits after logging.
                    if (!_model.IsInvisibleMode)
                    {
                        FailureMessageBoxView fmb = new FailureMessageBoxView(failReason);
                        fmb.ShowDialog();
                        fmb.Dispose();

                        _buttonExit.Enabled = true;
                        _buttonRun.Enabled = true;
                    }
                    else
                    {
                        Application.Exit();
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.LogException(_className, eLogLevel.ERROR, exc);
            }
        }
        #endregion

        #region Event handler...

        private void OnButtonRunClick(object sender, EventArgs e)
        {
            try
            {
                Logger.LogInfo(_className, "MainFormView.OnButtonRunClick. sender: {0}, e: {1}", sender, e);

                // Both buttons stay disabled until OnFailure enables them again, which keeps a
                // second run from starting while one is in progress; the bar restarts at 0 for
                // each run.
                _buttonRun.Enabled = false;
                _buttonExit.Enabled = false;
                _progressBar.Value = 0;
                VoidMethodDelegateDelegate doneTask = new VoidMethodDelegateDelegate(_control.CollectAndZip);
                // BeginInvoke returns at once and CollectAndZip runs on a thread-pool thread with
                // the two callbacks; no completion callback or state is given.
                doneTask.BeginInvoke(new VoidMethodString(OnCompleteSuccessfully), new VoidMethodString(OnFailure), null, null);
            }
            catch (Exception exc)
            {
                Logger.LogException(_className, eLogLevel.ERROR, exc);
            }
        }

        private void OnButtonExitClick(object sender, EventArgs e)
        {
            try
            {
                Logger.LogInfo(_className, "MainFormView.OnButtonExitClick. sender: {0}, e: {1}", sender, e);
                Application.Exit();
            }
            catch (Exception exc)
            {
                Logger.LogException(_className, eLogLevel.ERROR, exc);
            }
        }

        /// <summary>
        /// Invoked from the worker thread, so the tick is marshalled back to the UI thread before
        /// it changes the progress bar; errors here are logged and swallowed.
        /// </summary>
        private void OnProgressBarTick()
        {
            try
            {
                Logger.LogInfo(_className, "MainFormView.OnProgressBarTick.");
                if (InvokeRequired)
                {
                    BeginInvoke(new VoidMethod(OnProgressBarTick));
                }
                else
                {
                    _progressBar.Value++;
                }
            }
            catch (Exception exc)
            {
                Logger.LogException(_className, eLogLevel.ERROR, exc);
            }
        }

        private void OnMainFormViewLoad(object sender, EventArgs e)
        {
            try
            {
                Logger.LogInfo(_className, "MainFormView.OnMainFormViewLoad.");
                // Invisible mode starts the run as soon as the form loads, with no click needed.
                if (_model != null && _model.IsInvisibleMode)
                {
                    OnButtonRunClick(sender, e);
                }
            }
            catch (Exception exc)
            {
                Logger.LogException(_className, eLogLevel.ERROR, exc);
            }
        }
        #endregion
    }
}
