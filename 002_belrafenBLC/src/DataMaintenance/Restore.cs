/*
 * Restores three kinds of backup: a SQL Server database from a backup file, and program files or
 * attachment files from a zip archive. Each public restore method stops the services handled by
 * StopColdFusionServices, runs the work inside a modal progress dialog, restarts the services and
 * then shows a success or failure message. A finally block retries the restart if it was not
 * reached or returned false. For a database, sessions using it are killed first, then the RESTORE
 * statement runs on the dialog's background worker, which watches the inherited SqlErrorMessage
 * and ProgressPercentage members. Every SQL connection here targets master.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Dapper;
using belrafen.Windows.forms;

namespace belrafen.BLC.DataMaintenance
{
    /// <summary>
    /// 復元を制御するロジックです。
    /// </summary>
    public class Restore : MaintenanceBase
    {
        #region コンストラクタ
        /// <summary>
        /// 復元を制御するロジックのインスタンスを初期化します。
        /// </summary>
        public Restore()
            : base()
        {
        }
        #endregion

        #region プロパティ
        #endregion

        #region フィールド

        #endregion

        #region メソッド

        #region public メソッド
        /// <summary>
        /// データベースを復元します。
        /// </summary>
        /// <param name="sender">BackgroundWorkerのインスタンス</param>
        /// <param name="e">DoWorkEventArgsのインスタンス</param>
        private void RestoreDatabase_DoWork(object sender, DoWorkEventArgs e)
        {
            // The RESTORE statement runs to completion first. Only afterwards does the loop replay
            // progress from 0 up to whatever ProgressPercentage holds at that point, sleeping 50
            // ms per step, so a value of 100 adds about 5 seconds of display. An exception from
            // RestoreDatabaseBySql is not caught here, so it leaves DoWork and the
            // BackgroundWorker records it as the run's error.
            BackgroundWorker worker = (BackgroundWorker)sender;
            // Cleared at the start so a message left from an earlier run on this instance cannot
            // cancel this one.
            SqlErrorMessage = string.Empty;
            // 進行状況のパーセンテージを初期化します。
            ProgressPercentage = 0;
            // 引数を取得します。
            object[] args = (object[])e.Argument;
            // 復元SQLを取得します。
            string commandText = (string)args[0];
            // データベースを復元します。
            RestoreDatabaseBySql(commandText);

            // 復元の過程を疑似的に再現します。
            for (int i = 0; i < ProgressPercentage; i++)
            {
                // 0.05秒スリープします。
                Thread.Sleep(50);

                // 例外メッセージが格納されていた場合は、処理を中止します。
                if (!string.IsNullOrEmpty(SqlErrorMessage))
                {
                    // 処理を中止するフラグを設定します。
                    e.Cancel = true;
                    // Setting e.Cancel and returning ends the run as cancelled at the first step
                    // that sees a message, and no further progress is reported.
                    return;
                }
                // 進行状況を報告します。
                worker.ReportProgress(i, "データベースを復元しています。");
            }

            // 進行状況の通知より前にエラーとなった場合も、処理を中止します。
            if (!string.IsNullOrEmpty(SqlErrorMessage))
            {
                // Also covers the case where the loop ran zero times: if ProgressPercentage is
                // still 0 after the restore, an error message is only seen here.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 復元ファイルが存在するかを判定します。
        /// </summary>
        /// <param name="backupType">バックアップ種別</param>
        /// <param name="filePath">バックアップファイルパス</param>
        /// <returns>判定結果</returns>
        public bool ExistsRestoreFiles(BackupType backupType, string filePath)
        {
            // 復元ファイルが存在するかを判定します。
            bool isExists = (backupType == BackupType.Database) ?
                ExistDatabaseBackupFile(filePath) : File.Exists(filePath);

            // Database backups are checked through ExistDatabaseBackupFile. The other two types
            // use File.Exists, which returns false for a null or empty path as well as for a
            // missing file.
            return isExists;
        }

        /// <summary>
        /// データベースを復元します。
        /// </summary>
        /// <param name="databaseName">データベース名称</param>
        /// <param name="backupFilePath">バックアップファイルパス</param>
        public void RestoreDatabase(string databaseName, string backupFilePath)
        {
            // Records whether the restart inside the try succeeded. The finally block restarts the
            // services only while this is false, so an exception from KillProcess or the dialog
            // still restarts them, and a restart that returned false gets one more attempt.
            bool isRestarted = false;
            try
            {
                // コールドフュージョンを停止します。
                StopColdFusionServices();
                DialogResult dialogResult = DialogResult.OK;
                Exception exception = null;
                // 使用中のプロセスをKillします。
                KillProcess(databaseName);

                // Escapes the name for a bracketed identifier and the path for a quoted literal,
                // treating null as empty: a name a]b becomes [a]]b] and a path C:\x'y.bak becomes
                // N'C:\x''y.bak'. FILE=1 selects the first backup set in the file, REPLACE
                // overwrites the existing database, and STATS=1 asks the server for a progress
                // message at each percent.
                string restoreSql = string.Format(@"RESTORE DATABASE [{0}] FROM DISK = N'{1}' WITH FILE=1, NOUNLOAD, REPLACE, STATS=1",
    (databaseName ?? string.Empty).Replace("]", "]]"), (backupFilePath ?? string.Empty).Replace("'", "''"));
                // The SQL travels as the only element of the argument array, which
                // RestoreDatabase_DoWork reads back as args[0].
                using (var progress = new ProgressDialog(RestoreDatabase_DoWork, new object[] { restoreSql }))
                {
                    progress.ProcessMessage = "データベースの復元準備をしています。";
                    progress.ProgressBarStyle = ProgressBarStyle.Blocks;
                    // ShowDialog blocks until the worker has finished, so the services stay
                    // stopped for the whole restore.
                    dialogResult = progress.ShowDialog();
                    exception = progress.Error;
                }

                // コールドフュージョンを開始します。
                isRestarted = StartColdFusionServices();

                // Only Cancel, Abort and OK are handled. Any other result shows no message, though
                // the services have already been restarted.
                switch (dialogResult)
                {
                    case DialogResult.Cancel:
                    case DialogResult.Abort:
                        MessageBox.Show("データベースの復元に失敗しました。",
                            "データベースの復元", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ShowExceptionDialog(exception);

                        break;
                    case DialogResult.OK:
                        MessageBox.Show("データベースの復元が完了しました。",
                            "データベースの復元", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                }
            }
            finally
            {
                if (!isRestarted)
                {
                    // コールドフュージョンを開始します。
                    StartColdFusionServices();
                }
            }
        }

        /// <summary>
        /// プログラムファイルを復元します。
        /// </summary>
        /// <param name="backupFilePath">バックアップファイルパス</param>
        public void RestoreProgramFiles(string backupFilePath)
        {
            // Follows the same stop, dialog, restart and finally pattern as RestoreDatabase, but
            // kills no database sessions.
            bool isRestarted = false;
            try
            {
                // コールドフュージョンを停止します。
                StopColdFusionServices();
                DialogResult dialogResult = DialogResult.OK;
                Exception exception = null;
                // OZOプログラムファイルへのパスを取得します。
                string folderPath = Path.GetDirectoryName(GetBelrafenProgramPath());
                using (var progress = new ZipExtractProgressDialog(backupFilePath, folderPath))
                {
                    progress.ProcessMessage = "プログラムファイルの復元準備をしています。";
                    dialogResult = progress.ShowDialog();
                    exception = progress.Error;
                }

                // コールドフュージョンを開始します。
                isRestarted = StartColdFusionServices();

                switch (dialogResult)
                {
                    case DialogResult.Cancel:
                    case DialogResult.Abort:
                        MessageBox.Show("プログラムファイルの復元に失敗しました。",
                            "プログラムファイルの復元", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ShowExceptionDialog(exception);

                        break;
                    case DialogResult.OK:
                        MessageBox.Show("プログラムファイルの復元が完了しました。",
                            "プログラムファイルの復元", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                }
            }
            finally
            {
                if (!isRestarted)
                {
                    // コールドフュージョンを開始します。
                    StartColdFusionServices();
                }
            }
        }

        /// <summary>
        /// 添付ファイルを復元します。
        /// </summary>
        /// <param name="databaseName">データベース名称</param>
        /// <param name="backupFilePath">バックアップファイルパス</param>
        public void RestoreAttachmentFiles(string databaseName, string backupFilePath)
        {
            bool isRestarted = false;
            try
            {
                // コールドフュージョンを停止します。
                StopColdFusionServices();
                DialogResult dialogResult = DialogResult.OK;
                Exception exception = null;
                // 添付ファイルパスの格納フォルダ一覧を取得します。
                Dictionary<string, string> attachmentPathDic = GetAttachmentPathDic(databaseName, false);
                // The folder dictionary from GetAttachmentPathDic goes to the extraction dialog
                // unchanged, together with the install path read from the registry through
                // SystemSettingHelper.
                using (var progress = new ZipExtractProgressDialog(backupFilePath, attachmentPathDic))
                {
                    progress.BelrafenInstallPath = this.SystemSettingHelper.GetBelrafenInstallPath();
                    progress.ProcessMessage = "添付ファイルの復元準備をしています。";
                    dialogResult = progress.ShowDialog();
                    exception = progress.Error;
                }

                // コールドフュージョンを開始します。
                isRestarted = StartColdFusionServices();

                switch (dialogResult)
                {
                    case DialogResult.Cancel:
                    case DialogResult.Abort:
                        MessageBox.Show("添付ファイルの復元に失敗しました。",
                            "添付ファイルの復元", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ShowExceptionDialog(exception);

                        break;
                    case DialogResult.OK:
                        MessageBox.Show("添付ファイルの復元が完了しました。",
                            "添付ファイルの復元", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                }
            }
            finally
            {
                if (!isRestarted)
                {
                    // コールドフュージョンを開始します。
                    StartColdFusionServices();
                }
            }
        }
        #endregion

        #region private メソッド
        /// <summary>
        /// データベースを復元します。
        /// </summary>
        /// <param name="cmdText">復元SQL</param>
        private void RestoreDatabaseBySql(string cmdText)
        {
            // データベースに接続する接続文字列を生成します。
            string connectionString = CreateConnectionString("master", MAINTENANCE_CONNECTION_TIMEOUT);

            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();

                // FireInfoMessageEventOnUserErrors を True に設定して、
                // InfoMessage イベントハンドラのメッセージ数に上限を
                // 設けないようにします。
                conn.FireInfoMessageEventOnUserErrors = true;

                // インフォメーションメッセージイベントハンドラを登録します。
                conn.InfoMessage +=
                    new SqlInfoMessageEventHandler(SqlConnection_Massage);

                // Execute blocks until RESTORE finishes, using MAINTENANCE_CONNECTION_TIMEOUT as
                // the command timeout as well as the connect timeout. Because
                // FireInfoMessageEventOnUserErrors is true, server errors of severity 16 or lower
                // go to SqlConnection_Massage during the call instead of being thrown, so such
                // failures are only visible through SqlErrorMessage. Errors of higher severity
                // still throw.
                conn.Execute(cmdText, "", null, MAINTENANCE_CONNECTION_TIMEOUT, CommandType.Text);


                // 有効な接続はプールされ、プール内の接続は必要に応じて再利用されます。
                // プールから既存の接続を使用することによって、新しい接続を開くときのオーバーヘッドを減らせます。 
                // ただし、割り当てられているリソースを元に戻すために、本当は、ある程度の時間が経過して、
                // または接続プールをクリアすることによってプールされている接続を閉じる必要があります。 
                SqlConnection.ClearPool(conn);
            }
        }

        /// <summary>
        /// 使用中のプロセスをKillします。
        /// </summary>
        /// <param name="databaseName">データベース名</param>
        private void KillProcess(string databaseName)
        {
            var infoList = GetDatabaseProcessInfo(databaseName);

            // プロセスが無い場合は終了します。
            if (infoList == null || infoList.Count == 0)
            {
                return;
            }

            // データベースに接続する接続文字列を生成します。
            string connectionString = CreateConnectionString("master", MAINTENANCE_CONNECTION_TIMEOUT);

            // Each session id gets its own connection, opened and disposed per KILL. A
            // SqlException from KILL, for example for a session that ended after the query, is not
            // caught here. It ends RestoreDatabase before the dialog opens, and that method's
            // finally block still restarts the services.
            for (int i = 0; i < infoList.Count; i++)
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    // The ids come from Convert.ToInt32, so the formatted text is always a plain
                    // integer, as in KILL 53.
                    conn.Execute(string.Format("KILL {0}", infoList[i].ToString()), "");
                }
            }
        }

        /// <summary>
        /// 指定したデータベースを使用しているプロセス情報を取得します。
        /// </summary>
        /// <param name="databaseName">データベース名</param>
        /// <returns>CommandIDのリスト</returns>
        private List<int> GetDatabaseProcessInfo(string databaseName)
        {
            // データベースに接続する接続文字列を生成します。
            string connectionString = CreateConnectionString("master", MAINTENANCE_CONNECTION_TIMEOUT);

            // プロセス情報を取得するSQLを生成します。
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT p.spid FROM sys.sysprocesses AS p");
            sql.AppendLine(" INNER JOIN sys.sysdatabases AS d ");
            sql.AppendLine(" ON p.dbid = d.dbid AND d.name = @databaseName");
            // Sessions with a blank hostname are left out, so only sessions that report a client
            // host are killed.
            sql.AppendLine("WHERE p.hostname != ''");

            List<int> infoList = new List<int>();

            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();

                // buffered is false, so rows stream from the open reader and the loop below must
                // finish inside the using block. The database name goes in as the @databaseName
                // parameter, not as text in the SQL.
                var processInfos = conn.Query(sql.ToString(), new { databaseName = databaseName }, null, false, MAINTENANCE_CONNECTION_TIMEOUT, CommandType.Text);

                foreach (IDictionary<string, object> processInfo in processInfos)
                {
                    infoList.Add(Convert.ToInt32(processInfo["spid"]));
                }
            }

            // An empty list is returned when no session matches, and KillProcess then returns
            // without connecting again.
            return infoList;
        }

        #endregion

        #endregion
    }
}
