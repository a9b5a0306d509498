/*
 * Shows a fixed-size progress window while a BackgroundWorker extracts a zip archive with the
 * Ionic (DotNetZip) library. Showing the form starts the worker. ZipExtract_DoWork opens the
 * archive and picks a mode: if a key-to-folder dictionary was given, entries are flattened into
 * per-key folders; otherwise they keep their folder tree under one path. Per-entry library events
 * become percentages that ReportProgress passes back to the form. The completion handler maps
 * error, cancel or success to DialogResult and closes the window. A cancel request or a recorded
 * error stops the library through the event's Cancel flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Text;

using Ionic.Zip;

namespace belrafen.Windows.forms
{
    /// <summary>
    /// The caller reads the outcome from DialogResult: OK with Result, Abort with Error, or Cancel.
    /// </summary>
    public class ZipExtractProgressDialog : FormBase
    {

        #region -------------------- メンバ変数 --------------------

        /// <summary>
        /// 圧縮プロセスの進捗度合いを表すメッセージをフォーマット。
        /// </summary>
        private const string PROGRESS_MESSAGE_FORMAT = "{0}パーセント完了しました。";

        /// <summary>
        /// 解凍ファイルのカレントディレクトリ名（一時フォルダ名）デフォルト名。
        /// 解凍ファイル内にカレントフォルダ名がない場合、使用します。
        /// </summary>
        private const string DEFAULT_TEMP_DIRECTOLY_KEY = "temp_";

        #endregion -------------------- メンバ変数 --------------------

        #region -------------------- public --------------------

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="zipFilePath">解凍するZipファイルのパス</param>
        /// <param name="extractPath">解凍する先のパス</param>
        public ZipExtractProgressDialog (string zipFilePath, string extractPath)
        {
            // Designer setup must come first, because Initialize writes to lblProgressMessage,
            // btnCancel and bgwWorker, which are created there.
            InitializeComponent();
            Initialize(zipFilePath, extractPath, null);
            return;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="zipFilePath">解凍するZipファイルのパス</param>
        /// <param name="extractPaths">解凍する先のパスリスト（添付ファイル対応時のみ利用）</param>
        public ZipExtractProgressDialog (string zipFilePath, Dictionary<string, string> extractPaths)
        {
            InitializeComponent();
            // ExtractPath stays empty in attachment mode, because target folders come from the
            // dictionary instead.
            Initialize(zipFilePath, string.Empty, extractPaths);
            return;
        }

        /// <summary>
        /// 解凍後ファイルのパスリスト
        /// </summary>
        public object Result { get { return _result; } }
        /// <summary>
        /// Filled only in the success branch of bgwWorker_RunWorkerCompleted, from e.Result; it
        /// stays null after an error or a cancel.
        /// </summary>
        private object _result;

        /// <summary>
        /// 解凍時にエラーが発生した場合のエラー情報
        /// </summary>
        public Exception Error { get { return _error; } }
        /// <summary>
        /// Set on the worker thread when extraction throws, and again in
        /// bgwWorker_RunWorkerCompleted; Zip_ExtractProgress also reads it as a stop signal.
        /// </summary>
        private Exception _error;

        /// <summary>
        /// ダイアログのBackgroundWorker
        /// </summary>
        public BackgroundWorker BackgroundWorker {  get { return bgwWorker; } }

        /// <summary>
        /// true：キャンセルボタンを利用可能にする. 
        /// 解凍中断の可能性がある場合のみ、利用してください。
        /// </summary>
        public bool UseCancel
        {
            // Visibility is the only switch: Initialize hides the button, so a caller must set
            // this to true before cancelling is possible.
            get { return btnCancel.Visible; }
            set { btnCancel.Visible = value; }
        }

        /// <summary>
        /// 実行中の処理のメッセージ表示
        /// </summary>
        public string ProcessMessage
        {
            // Each progress report overwrites this text with the restoring message and the current
            // entry's file name.
            set { lblProcessMessage.Text = value; }
            get { return lblProcessMessage.Text; }
        }

        /// <summary>
        /// インストールディレクトリ
        /// </summary>
        public string BelrafenInstallPath { get; set; }

        #endregion -------------------- public --------------------

        #region -------------------- private --------------------

        /// <summary>
        /// 解凍用ダイアログのBackgroundWorkerのProgressBarのスタイルを変更または取得します。
        /// </summary>
        private System.Windows.Forms.ProgressBarStyle ProgressBarStyle
        {
            // The designer starts the bar as Marquee, and the first progress report switches it to
            // Blocks.
            get { return pbProgressBar.Style; }
            set { pbProgressBar.Style = value; }
        }

        /// <summary>
        /// 解凍する Zipファイルのパス
        /// </summary>
        private String ZipFilePath { get; set; }

        /// <summary>
        /// 解凍先ディレクトリ
        /// </summary>
        private Dictionary<string, string> ExtractPathDic { get; set; }

        /// <summary>
        /// 解凍先ディレクトリ
        /// </summary>
        private String ExtractPath { get; set; }

        /// <summary>
        /// 解凍ファイル総ファイル数
        /// </summary>
        private int TotalCount { get; set; }

        /// <summary>
        /// カウンターファイル解凍数
        /// </summary>
        private int Counter { get; set; }

        #endregion -------------------- private --------------------

        #region -------------------- イベント --------------------
        /// <summary>
        /// ダイアログ表示時発生するイベント。
        /// 解凍処理スレッドを開始させる。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProgressDialog_Shown(object sender, EventArgs e)
        {
            // Starting the worker here, not in the constructor, means the window already exists
            // when ProgressChanged and RunWorkerCompleted update or close it.
            bgwWorker.RunWorkerAsync();
            return;
        }

        /// <summary>
        /// キャンセルボタン押下時発生するイベント。
        /// 解凍処理スレッドにキャンセルを要求する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Disabling the button stops a second click from repeating the request. CancelAsync
            // only raises CancellationPending, which Zip_ExtractProgress polls to stop the
            // library.
            btnCancel.Enabled = false;
            bgwWorker.CancelAsync();
            return;
        }


        /// <summary>
        /// 解凍作業者がの進行状況を更新時のイベント。
        /// </summary>
        /// <param name="sender">イベントの通知者（解凍作業者）</param>
        /// <param name="e">解凍作業者が通知したイベントデータの情報</param>
        private void bgwWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Clamping keeps the ProgressBar.Value setter from throwing
            // ArgumentOutOfRangeException; with the default range of 0 to 100, a report of 105
            // would show 100.
            int progress = e.ProgressPercentage;
            if (progress < pbProgressBar.Minimum)
            {
                progress = pbProgressBar.Minimum;
            }
            else if (pbProgressBar.Maximum < progress)
            {
                progress = pbProgressBar.Maximum;
            }
            ProgressBarStyle = ProgressBarStyle.Blocks;
            pbProgressBar.Value = progress;
            lblProgressMessage.Text = string.Format(PROGRESS_MESSAGE_FORMAT, progress);
            // UserState is cast to string, which matches the message each report from
            // Zip_ExtractProgress passes.
            lblProcessMessage.Text = (string)e.UserState;
            return;
        }


        /// <summary>
        /// 解凍作業者の処理が完了したときのイベント。
        /// 作業結果の判定、ダイアログ終了時の値を設定します。
        /// </summary>
        /// <param name="sender">イベントの通知者（解凍作業者）</param>
        /// <param name="e">解凍作業者が通知したイベントデータの情報</param>
        private void bgwWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Error is checked before Cancelled, and e.Result is read only in the success branch,
            // because reading it after an error or a cancel throws.
            if (e.Error != null)
            {
                // An exception that stopped ZipExtract_DoWork arrives here.
                _error = e.Error;
                this.DialogResult = DialogResult.Abort;
            }
            else if (e.Cancelled)
            {
                this.DialogResult = DialogResult.Cancel;
            }
            else
            {
                _result = e.Result;
                this.DialogResult = DialogResult.OK;
            }
            // Closing ends the dialog with the DialogResult chosen above; the form has no control
            // box, so this is how it normally closes.
            this.Close();
            return;
        }

        /// <summary>
        /// 圧縮ファイルを解凍処理を行う。
        /// キャンセル要求があった場合はその場で停止、
        /// 解凍完了時はResultプロパティにファイルパスリストを設定する。
        /// エラー発生時はErrorプロパティに例外情報を設定する。
        /// </summary>
        /// <param name="sender">イベント発生者</param>
        /// <param name="e">発生イベント内容</param>
        private void ZipExtract_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // 圧縮ファイルの解凍を行う。
                using (var zip = new ZipFile(Encoding.UTF8))
                {
                    // 解凍処理パフォーマンス向上のためシングルスレッド起動に変更
                    // デフォルトはマルチスレッド起動の条件あり
                    zip.ParallelDeflateThreshold = -1;
                   
                    // Reads the archive so Entries can be counted. The handler is attached before
                    // any entry is extracted, so every per-entry event reaches
                    // Zip_ExtractProgress.
                    zip.Initialize(this.ZipFilePath);
                    zip.ExtractProgress += this.Zip_ExtractProgress;

                    // 添付ファイルの場合
                    if (ExtractPathDic != null)
                    {
                        // A dictionary from the second constructor selects attachment mode;
                        // otherwise every entry goes under ExtractPath.
                        ExtractAttachmentFiles(zip);
                    }
                    // プログラムファイルの場合
                    else
                    {
                        ExtractProgramFiles(zip);
                    }
                }
                // A cancel pressed during extraction ends the dialog in Cancel.
                if (bgwWorker.CancellationPending)
                {
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                // Kept in _error so the rest of the extraction is cancelled, and rethrown so that
                // RunWorkerCompleted ends the dialog in Abort with Error set.
                _error = ex;
                throw;
            }
            return;
        }

        /// <summary>
        /// 圧縮ファイルの解凍時の進捗状況を更新時のイベント。
        /// 進捗状況に応じてBackGroundWorkerに状況を通知、
        /// 進捗状況に応じて、プログレスバーの状況を更新し続ける。
        /// </summary>
        /// <remarks>
        /// 解凍プロセスで処理できないエラーが発生する場合があり、
        /// その場合は、解凍時のスレッドは停止しているため本メソッドも停止する。
        /// </remarks>
        /// <param name="sender">解凍作業者であるZip圧縮/解凍ライブラリのコンポーネント</param>
        /// <param name="e">発生イベント内容</param>
        private void Zip_ExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            // Setting Cancel on the library's event args asks it to stop the extraction in
            // progress. This is checked on every event type, not only after an entry.
            if (_error != null || BackgroundWorker.CancellationPending)
            {
                // エラーが発生していた場合、またはキャンセル要求があった場合はイベント発生者のCancelフラグへTrueをセットする。
                e.Cancel = true;
            }

            // ExtractEvent#1つにつき1回のイベント発生する。
            // 解凍または解凍前ファイルの退避（バックアップ）処理完了が通知される。
            if (e.EventType == ZipProgressEventType.Extracting_AfterExtractEntry)
            {
                // カウンタはThreadの排他制御なし
                if (Counter == 0 || TotalCount == 0)
                {
                    // Guards against dividing by zero for an empty archive, and skips any report
                    // before an entry has been counted.
                    return;
                }
                // Counter is raised before each Extract, so it includes the entry just finished.
                // For example, entry 3 of 8 gives 3/8 = 0.375, floored to 37 percent, and the last
                // entry gives 100. Decimal division avoids integer division, which would stay at 0
                // until the last entry.
                var decResult = decimal.Divide(Counter, TotalCount);
                var progreess = (int)Math.Floor(decResult * 100);
                // ReportProgress passes the value and message to bgwWorker_ProgressChanged on the
                // thread that started the worker.
                BackgroundWorker.ReportProgress(progreess, 
                                        string.Format("復元しています。\r\n{0}", Path.GetFileName(e.CurrentEntry.FileName)));
            }
            return;
        }
        #endregion --------------------イベント /--------------------

        #region -------------------- メソッド --------------------

        /// <summary>
        /// ダイアログの初期化処理を行う。
        /// 本クラスのメソッド名も合わせて実施する。
        /// </summary>
        /// <param name="zipFilePath">解凍するZipファイルのパス</param>
        /// <param name="extractPath">解凍する先のパス</param>
        /// <param name="extractPaths">解凍する先のパスリスト（添付ファイル解凍時は設定される）</param>
        private void Initialize(string zipFilePath, string extractPath, Dictionary<string,string> extractPaths)
        {
            // Clears the designer's placeholder percentage text until the first report arrives.
            this.lblProgressMessage.Text = string.Empty;

            this.ZipFilePath = zipFilePath;
            this.ExtractPath = extractPath;
            // ExtractPathDic being null is the mode switch read by ZipExtract_DoWork. The DoWork
            // handler is hooked just below, once per instance, since each constructor calls this
            // method once.
            this.ExtractPathDic = extractPaths;

            // 解凍処理をBackgroundWorkerに登録する
            this.bgwWorker.DoWork += new DoWorkEventHandler(this.ZipExtract_DoWork);

            // キャンセルボタンは通常は非表示とする
            this.btnCancel.Visible = false;
        }

        /// <summary>
        /// Attachment mode places each entry in the folder GetExtractDirectory picks for its name.
        /// Entries with no matching folder, or names IsRelativeEntryName rejects, are skipped but
        /// still counted.
        /// </summary>
        private void ExtractAttachmentFiles(ZipFile zip)
        {
            // 解凍総数、解凍カウントを設定。
            Counter = 0;
            TotalCount = zip.Entries.Count;
            // Flattening writes each entry straight into the chosen folder without its own folder
            // path, so the folder GetExtractDirectory returns is where the file lands.
            zip.FlattenFoldersOnExtract = true;
            
            // CurrentFileName（解凍処理完了時に値外のファイル）の解凍を行います。
            zip.ToList().ForEach(entry => {

                // Counting before the skip checks keeps skipped entries advancing the percentage
                // against TotalCount. A return inside the lambda only skips this entry.
                this.Counter++;

                // Rooted names, names with a colon, and names with a dots-only segment are skipped
                // rather than extracted.
                if (!IsRelativeEntryName(entry.FileName))
                {
                    return;
                }

                string extractDir = GetExtractDirectory(entry.FileName);
                // An empty result means neither the temp key nor any dictionary key matched, so
                // the entry is left out.
                if (extractDir != string.Empty)
                {
                    try
                    {
                        entry.Extract(extractDir, ExtractExistingFileAction.OverwriteSilently);
                    }
                    catch (System.IO.IOException ex)
                    {
                        // Clears leftover .tmp/.PendingOverwrite files beside the flattened target
                        // file; ExtractPath is empty here, so the target directory is given whole.
                        DeletePendigOverriteFile(Path.Combine(extractDir, Path.GetFileName(entry.FileName)));
                        // An IOException (such as a locked file) is written to the console and,
                        // like other failures, stops the extraction.
                        Console.WriteLine(ex.Message);
                        throw;
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }

            });
        }

        /// <summary>
        /// Returns the folder for an attachment entry, or empty when none applies. A first segment
        /// containing the temp key routes the entry under BelrafenInstallPath; otherwise the first
        /// dictionary key found in the name is replaced by its folder.
        /// </summary>
        private string GetExtractDirectory(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }

            // テンポラリディレクトリを使用する場合
            if (IsRootDefaultDir(fileName))
            {
                // Example: "temp_1/hoge.txt" becomes "temp\1/hoge.txt" and ends up under
                // BelrafenInstallPath\belrafen\temp\1; only the directory part is returned because
                // the entry's own name is kept when extracting.
                var useDirPath = Path.Combine(BelrafenInstallPath, string.Format(@"belrafen\{0}", FixFileName(fileName)));
                return Path.GetDirectoryName(useDirPath);
            }

            // テンポラリディレクト以下を解凍する場合
            var path = string.Empty;
            foreach (var pathPair in ExtractPathDic)
            {
                // Matches the key followed by "/" anywhere in the entry name, not only at the
                // start, so "x/docs/a.txt" matches a "docs" key; a key that only occurs inside a
                // name does not match.
                if (0 <= fileName.IndexOf(pathPair.Key + "/"))
                {
                    // Dictionary order decides which key wins when several match.
                    path = fileName.Replace(pathPair.Key + "/", pathPair.Value);
                    // The value is spliced in as it stands, so it needs a trailing separator. For
                    // example, key "docs" with value @"C:\out\" turns "docs/a.txt" into
                    // @"C:\out\a.txt" and returns @"C:\out".
                    return Path.GetDirectoryName(path);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// エントリ名が解凍先フォルダ内を指す相対パスであるかを判定する。
        /// </summary>
        /// <param name="fileName">ファイル名（パス含む）</param>
        /// <returns>true：解凍先フォルダ内の相対パス</returns>
        private static bool IsRelativeEntryName(string fileName)
        {
            // An empty name is accepted here; in attachment mode GetExtractDirectory then returns
            // empty for it.
            if (string.IsNullOrEmpty(fileName))
            {
                return true;
            }
            if (fileName.StartsWith("/") || fileName.StartsWith("\\") || fileName.Contains(":"))
            {
                return false;
            }
            // A segment is rejected when it contains ".." and holds only dots and spaces. So
            // "a/../b" and ".. /x" fail, while "a..b/c" and "./c" pass.
            return !fileName.Split('/', '\\').Any(part => part.Contains("..") && part.TrimEnd(' ', '.').Length == 0);
        }

        private bool IsRootDefaultDir(string fileName)
        {
            // Only the first "/"-separated segment is checked, and the key may appear anywhere in
            // it, so "mytemp_2/x" also matches.
            string[] d = fileName.Split('/');
            if (d.Length == 0) { return false; }
            // テンポラリフォルダは別途作成してある事前提の条件
            return 0 <= d[0].IndexOf(DEFAULT_TEMP_DIRECTOLY_KEY);
        }
        
        /// <summary>
        /// "temp_1/hoge.txt"⇒"temp\1/hoge.txt"へ変換する。
        /// “_”⇒ “\”とパス化する。
        /// </summary>
        /// <param name="fileName">ファイル名（パス含む）</param>
        /// <returns>変換後ファイル名（パス含む）</returns>
        private string FixFileName(string fileName)
        {
            // For example, "temp_1/sub/hoge.txt" yields "temp\1/", then "sub/", then "hoge.txt",
            // giving "temp\1/sub/hoge.txt". A single segment "temp_1" gives "temp\1/", because the
            // first segment always gets a trailing slash.
            var pathList = fileName.Split('/');
            string item = string.Empty;
            string pathInstallDir = string.Empty;
            for (int i = 0; i < pathList.Length; i++)
            {
                item = pathList[i];
                if (i == 0)
                {
                    // Every "temp_" in the first segment is replaced, not only a leading one.
                    pathInstallDir = string.Format("{0}/", item.Replace(DEFAULT_TEMP_DIRECTOLY_KEY, @"temp\"));
                }
                else
                {
                    pathInstallDir += (i == pathList.Length - 1) ? string.Format("{0}", item) : string.Format("{0}/", item);
                }
            }
            return pathInstallDir;
        }

        /// <summary>
        /// 実行ファイルの場合、指定したパスへ解凍する。
        /// エラー発生時は解凍処理を中断する。
        /// </summary>
        /// <param name="zip">解凍するZipファイル</param>
        private void ExtractProgramFiles (ZipFile zip)
        {
            // The counters are reset as in attachment mode. Here, though, entries keep their own
            // folder path under ExtractPath, and existing files are overwritten silently.
            Counter = 0;
            TotalCount = zip.Entries.Count;
            
            // CurrentFileName（解凍処理完了時に値外のファイル）の解凍を行います。
            zip.ToList().ForEach(entry => {
                try
                {
                    this.Counter++;
                    if (!IsRelativeEntryName(entry.FileName))
                    {
                        return;
                    }
                    entry.Extract(ExtractPath, ExtractExistingFileAction.OverwriteSilently);
                }
                catch (System.IO.IOException ex)
                {
                    // 「ファイルは、別のプロセスによって開かれているため、プロセスはファイルにアクセスできません。」
                    DeletePendigOverriteFile(entry.FileName);
                    Console.WriteLine(ex.Message);
                    // Rethrowing stops the ForEach at this entry and ends the worker with an
                    // error, so later entries are not extracted.
                    throw;
                }
                catch (Exception)
                {
                    throw;
                }
            });
        }

        /// <summary>
        /// ilps側で自動更新処理時に作成するファイル削除処理
        /// .tmp、.PendingOverwrite
        /// </summary>
        /// <param name="extractFileName">データ圧縮しているファイル名</param>
        private void DeletePendigOverriteFile(string extractFileName)
        {
            // For example, ExtractPath @"C:\app" and name "bin/x.dll" check
            // @"C:\app\bin/x.dll.tmp" and the .PendingOverwrite twin. With an empty ExtractPath,
            // Path.Combine returns the name unchanged.
            string[] fileExes = new string[]{".tmp",".PendingOverwrite"};
            string pendingFileName = string.Empty;
            foreach (var fileExe in fileExes)
            {
                pendingFileName = Path.Combine(ExtractPath, extractFileName) + fileExe;
                if (File.Exists(pendingFileName))
                {
                    File.Delete(pendingFileName);
                }
            }
        }
        #endregion -------------------- メソッド /--------------------

        #region -------------------- デザイナ --------------------

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private belrafen.Controls.Button btnCancel;
        private System.ComponentModel.BackgroundWorker bgwWorker;
        private System.Windows.Forms.ProgressBar pbProgressBar;
        private System.Windows.Forms.Label lblProgressMessage;
        private System.Windows.Forms.Label lblProcessMessage;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on an explicit Dispose, not from the finalizer
            // path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            this.pbProgressBar = new System.Windows.Forms.ProgressBar();
            this.lblProgressMessage = new System.Windows.Forms.Label();
            this.btnCancel = new belrafen.Controls.Button();
            this.bgwWorker = new System.ComponentModel.BackgroundWorker();
            this.lblProcessMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // pbProgressBar
            // 
            this.pbProgressBar.Location = new System.Drawing.Point(12, 47);
            this.pbProgressBar.MarqueeAnimationSpeed = 75;
            this.pbProgressBar.Name = "pbProgressBar";
            this.pbProgressBar.Size = new System.Drawing.Size(347, 23);
            this.pbProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pbProgressBar.TabIndex = 0;
            // 
            // lblProgressMessage
            // 
            this.lblProgressMessage.AutoSize = true;
            this.lblProgressMessage.Location = new System.Drawing.Point(13, 83);
            this.lblProgressMessage.Name = "lblProgressMessage";
            this.lblProgressMessage.Size = new System.Drawing.Size(113, 12);
            this.lblProgressMessage.TabIndex = 1;
            this.lblProgressMessage.Text = "0%完了しました。  ";
            // 
            // btnCancel
            // 
            this.btnCancel.ButtonText = "中止";
            this.btnCancel.Enabled = true;
            this.btnCancel.Location = new System.Drawing.Point(289, 80);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(70, 20);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // bgwWorker
            // 
            this.bgwWorker.WorkerReportsProgress = true;
            this.bgwWorker.WorkerSupportsCancellation = true;
            this.bgwWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwWorker_ProgressChanged);
            this.bgwWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwWorker_RunWorkerCompleted);
            // 
            // lblProcessMessage
            // 
            this.lblProcessMessage.AutoEllipsis = true;
            this.lblProcessMessage.Location = new System.Drawing.Point(13, 13);
            this.lblProcessMessage.Name = "lblProcessMessage";
            this.lblProcessMessage.Size = new System.Drawing.Size(346, 24);
            this.lblProcessMessage.TabIndex = 3;
            this.lblProcessMessage.Text = "復元を開始しています。\r\n";
            this.lblProcessMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ZipExtractProgressDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(371, 109);
            this.ControlBox = false;
            this.Controls.Add(this.lblProcessMessage);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblProgressMessage);
            this.Controls.Add(this.pbProgressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(387, 143);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(387, 143);
            this.Name = "ZipExtractProgressDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "処理中です。しばらくお待ちください。";
            this.Shown += new System.EventHandler(this.ProgressDialog_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion -------------------- デザイナ /--------------------

    }
}
