/*
 * Runs a caller-supplied DoWork handler on a BackgroundWorker behind a small fixed progress window
 * and turns the outcome into a DialogResult. The constructor hooks the handler and keeps its
 * arguments, the Shown event starts the worker with them, progress reports move the bar and
 * replace the message, and RunWorkerCompleted records Result or Error before closing. The handler
 * reports progress and watches for cancellation through the worker, which the BackgroundWorker
 * property exposes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace belrafen.Windows.forms
{
    public partial class ProgressDialog : FormBase
    {
        private const string PROGRESS_MESSAGE_FORMAT = "{0}パーセント完了しました。";

        private object _result = null;
        private object[] _workerArguments = null;
        private Exception _error = null;

        /// <summary>
        /// Passes a null array, so the handler gets a null e.Argument and no cancel button shows.
        /// </summary>
        public ProgressDialog(DoWorkEventHandler doWorkHandler)
            : this(doWorkHandler, false, null)
        {
        }

        public ProgressDialog(DoWorkEventHandler doWorkHandler, params object[] args)
            : this(doWorkHandler, false, args)
        {
        }

        public ProgressDialog(DoWorkEventHandler doWorkHandler, bool useCancel, params object[] args)
        {
            InitializeComponent();
            // The handler receives this array unchanged as e.Argument and unpacks it itself.
            _workerArguments = args;

            lblProcessMessage.Text = "処理を開始しています。";
            lblProgressMessage.Text = String.Empty;
            bgwWorker.DoWork += doWorkHandler;
            btnCancel.Visible = useCancel;
        }

        public object Result
        {
            get
            {
                return _result;
            }
        }

        public Exception Error
        {
            get
            {
                return _error;
            }
        }

        public BackgroundWorker BackgroundWorker
        {
            get
            {
                return bgwWorker;
            }
        }

        public string ProcessMessage
        {
            get
            {
                return lblProcessMessage.Text;
            }
            set
            {
                lblProcessMessage.Text = value;
            }
        }

        public bool UseCancel
        {
            get
            {
                return btnCancel.Visible;
            }
            set
            {
                btnCancel.Visible = value;
            }
        }

        /// <summary>
        /// Only stored here; the bar takes it on the first progress report, so the designer's
        /// Marquee runs until then.
        /// </summary>
        private ProgressBarStyle _progressBarStyle = ProgressBarStyle.Marquee;
        public ProgressBarStyle ProgressBarStyle
        {
            get
            {
                return _progressBarStyle;
            }
            set
            {
                _progressBarStyle = value;
            }
        }

        private void ProgressDialog_Shown(object sender, EventArgs e)
        {
            // Started on Shown so the window is already up before any report arrives.
            bgwWorker.RunWorkerAsync(_workerArguments);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // CancelAsync only sets CancellationPending; the handler must check it and set
            // e.Cancel to reach the Cancel result.
            btnCancel.Enabled = false;
            bgwWorker.CancelAsync();
        }

        private void bgwWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            pbProgressBar.Style = ProgressBarStyle;
            int progressPercent = e.ProgressPercentage;
            // Value throws outside Minimum..Maximum, so with the default 0..100 a report of 120
            // shows as 100 and -5 as 0.
            if (progressPercent < pbProgressBar.Minimum)
            {
                progressPercent = pbProgressBar.Minimum;
            }
            else if (pbProgressBar.Maximum < progressPercent)
            {
                progressPercent = pbProgressBar.Maximum;
            }
            pbProgressBar.Value = progressPercent;
            // UserState must be a string or null, or the cast throws.
            lblProcessMessage.Text = (string)e.UserState;
            if (pbProgressBar.Style != ProgressBarStyle.Marquee)
            {
                lblProgressMessage.Text = string.Format(PROGRESS_MESSAGE_FORMAT, progressPercent);
            }
        }

        private void bgwWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Error is checked before Cancelled.
            if (e.Error != null)
            {
                // エラー時
                _error = e.Error;
                DialogResult = DialogResult.Abort;
            }
            else if (e.Cancelled)
            {
                // 中止時
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                // 処理成功時
                _result = e.Result;
                DialogResult = DialogResult.OK;
            }
            Close();
        }
    }
}
