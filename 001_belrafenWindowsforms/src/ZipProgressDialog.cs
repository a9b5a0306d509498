/*
 * Writes one or more directories into a single zip file on a BackgroundWorker while a small
 * progress window shows the current entry and a percentage. A constructor picks the source,
 * Initialize stores it with the save path and comment and hooks Zip_DoWork, and the Shown event
 * starts the worker. Zip_DoWork configures a DotNetZip ZipFile, adds entries through AddZipTarget
 * and saves; the save raises Zip_SaveProgress, which reports per-entry progress and stops the save
 * on cancel or error. RunWorkerCompleted then turns the outcome into Abort, Cancel or OK and
 * closes the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Ionic.Zip;
using belrafen.Models;

namespace belrafen.Windows.forms
{
    public partial class ZipProgressDialog : FormBase
    {
        private const string PROGRESS_MESSAGE_FORMAT = "{0}パーセント完了しました。";

        // <summary>メインで指定した結果が格納されます。</summary>
        private object _result = null;
        // <summary>バックグラウンドワーカーで発生したエラーが格納されます。</summary>
        private Exception _error = null;

        /// <summary>
        /// An empty selection criteria makes AddZipTarget add the whole directory.
        /// </summary>
        public ZipProgressDialog(string directoryPath, string savePath, string comment)
            : this(string.Empty, directoryPath, savePath, comment)
        {
        }

        public ZipProgressDialog(string selectionCriteria, string directoryPath, string savePath, string comment)
        {
            this.InitializeComponent();
            this.Initialize(selectionCriteria, directoryPath, null, savePath, comment);
        }

        /// <summary>
        /// Leaves the single directory path empty, which sends AddZipTarget to the dictionary; each
        /// key is the folder name inside the archive and each value the directory on disk.
        /// </summary>
        public ZipProgressDialog(Dictionary<string, string> directoryPaths, string savePath, string comment)
        {
            this.InitializeComponent();
            this.Initialize(String.Empty, String.Empty, directoryPaths, savePath, comment);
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

        public bool UseCancel
        {
            get
            {
                return this.btnCancel.Visible;
            }
            set
            {
                this.btnCancel.Visible = value;
            }
        }

        public string ProcessMessage
        {
            get
            {
                return this.lblProcessMessage.Text;
            }
            set
            {
                this.lblProcessMessage.Text = value;
            }
        }

        private ProgressBarStyle ProgressBarStyle
        {
            get
            {
                return this.pbProgressBar.Style;
            }
            set
            {
                this.pbProgressBar.Style = value;
            }
        }
        private string SelectionCriteria { get; set; }

        private string ZipDirectoryPath { get; set; }

        private Dictionary<string, string> ZipDirectoryPathDic { get; set; }

        private string Commnet { get; set; }

        private string SavePath { get; set; }

        private void ProgressDialog_Shown(object sender, EventArgs e)
        {
            this.bgwWorker.RunWorkerAsync();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.btnCancel.Enabled = false;
            // Sets CancellationPending, which Zip_SaveProgress checks on its next event.
            this.bgwWorker.CancelAsync();
        }

        private void bgwWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int progressPercent = e.ProgressPercentage;
            // Clamped first because Value throws outside Minimum..Maximum.
            if (progressPercent < this.pbProgressBar.Minimum)
            {
                progressPercent = this.pbProgressBar.Minimum;
            }
            else if (this.pbProgressBar.Maximum < progressPercent)
            {
                progressPercent = this.pbProgressBar.Maximum;
            }
            // The bar leaves Marquee only here, so it animates until the first entry has been
            // written.
            this.pbProgressBar.Style = ProgressBarStyle.Blocks;
            this.pbProgressBar.Value = progressPercent;
            this.lblProgressMessage.Text = string.Format(PROGRESS_MESSAGE_FORMAT, progressPercent);
            this.lblProcessMessage.Text = (string)e.UserState;
        }

        private void bgwWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Error is checked before Cancelled.
            if (e.Error != null)
            {
                // エラー時
                this._error = e.Error;
                this.DialogResult = DialogResult.Abort;
            }
            else if (e.Cancelled)
            {
                // 中止時
                this.DialogResult = DialogResult.Cancel;
            }
            else
            {
                // 処理成功時
                _result = e.Result;
                this.DialogResult = DialogResult.OK;
            }
            this.Close();
        }

        private void Zip_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // UTF-8 is used for entry names and the comment; the using block disposes the
                // ZipFile even when Save throws.
                using (ZipFile zip = new ZipFile(System.Text.Encoding.UTF8))
                {
                    // -1 turns off parallel deflate, so entries are compressed without it.
                    zip.ParallelDeflateThreshold = -1;
                    // ZIP64 extensions are written only when sizes or entry counts exceed what the
                    // plain zip format can hold.
                    zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                    zip.SaveProgress += Zip_SaveProgress;
                    zip.CompressionLevel = Ionic.Zlib.CompressionLevel.BestCompression;
                    zip.Comment = this.Commnet;
                    this.AddZipTarget(zip);
                    zip.Save(this.SavePath);
                }
                // A cancel pressed during the save ends the dialog in Cancel.
                if (this.bgwWorker.CancellationPending)
                {
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                // Kept in _error so the rest of the save is cancelled, and rethrown so that
                // RunWorkerCompleted ends the dialog in Abort with Error set.
                this._error = ex;
                throw;
            }
        }

        private void Zip_SaveProgress(object sender, SaveProgressEventArgs e)
        {
            // Once _error is set or a cancel is pressed, the rest of the save is cancelled.
            if (this._error != null || this.bgwWorker.CancellationPending)
            {
                e.Cancel = true;
            }
            if (e.EventType == ZipProgressEventType.Saving_AfterWriteEntry)
            {
                int sum = e.EntriesTotal;
                int saved = e.EntriesSaved;
                // decimal keeps the fraction that int division would drop: 3 of 7 entries gives
                // 0.428...*100 = 42.85, floored to 42, and the last entry gives 100.
                int progress = (int)Math.Floor(decimal.Divide(saved, sum) * 100);
                // Save runs on the worker thread, so progress goes through ReportProgress to reach
                // the UI; the message carries the entry's name in the archive.
                this.BackgroundWorker.ReportProgress(progress, string.Format("バックアップしています。\r\n{0}", e.CurrentEntry.FileName));
            }
        }

        private void Initialize(string selectionCriteria, string directoryPath,
             Dictionary<string, string> directoryPaths, string savePath, string comment)
        {
            // Clears the designer's placeholder percentage until the first report.
            this.lblProgressMessage.Text = string.Empty;
            this.SelectionCriteria = selectionCriteria;
            this.ZipDirectoryPath = directoryPath;
            this.ZipDirectoryPathDic = directoryPaths;
            this.SavePath = savePath;
            this.Commnet = comment;
            this.bgwWorker.DoWork += this.Zip_DoWork;
            this.btnCancel.Visible = false;
        }

        private void AddZipTarget(ZipFile zip)
        {
            // Empty for the dictionary constructor or when an empty path is passed in, and then
            // ZipDirectoryPathDic must be non-null for the foreach.
            if (string.IsNullOrEmpty(this.ZipDirectoryPath))
            {
                foreach (var pair in this.ZipDirectoryPathDic)
                {
                    zip.AddDirectory(pair.Value, pair.Key);
                }
                return;
            }
            if (this.SelectionCriteria != string.Empty)
            {
                // Adds the files under the directory that match the criteria, recursing into
                // subfolders, below a folder named after the directory.
                zip.AddSelectedFiles(this.SelectionCriteria, this.ZipDirectoryPath, Path.GetFileName(ZipDirectoryPath), true);
                return;
            }
            // Path.GetFileName gives the last path part, so a directory path ending in docs goes
            // in under docs; a path with a trailing separator yields an empty name and puts
            // entries at the archive root.
            zip.AddDirectory(this.ZipDirectoryPath, Path.GetFileName(ZipDirectoryPath));
        }
    }
}
