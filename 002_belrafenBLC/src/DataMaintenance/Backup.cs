/*
 * Backs up SQL Server databases, the program folder and the attachment folders. A backup runs
 * either interactively behind progress dialogs or unattended from saved schedules, and each run is
 * logged in an XML history. SaveSchedule rewrites the schedule XML and then makes sure two Windows
 * scheduled tasks exist, created through schtasks.exe, that launch the scheduler executable.
 * Database steps run BACKUP statements through Dapper and deliver server errors as info messages
 * into the shared SqlErrorMessage, which the callers check after each step. Scheduled runs flag
 * the schedule row as running, prune old scheduled history, append the result and mail it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Windows.Forms;
using Dapper;
using Ionic.Zip;
using Ionic.Zlib;
using belrafen.Utilities;
using belrafen.Utilities.Xml;
using belrafen.Windows.forms;
using ZipFile = Ionic.Zip.ZipFile;

namespace belrafen.BLC.DataMaintenance
{
    /// <summary>
    /// 機能詳細:RevNo.004(d)バックアップ機能_バックアップ
    /// </summary>
    /// =========================================================================================================
    /// クラス名    ：Backup
    /// バージョン  ：1.0
    /// 作成日      ：2013/09/24
    /// 更新履歴    ：YYYY/MM/DD 更新者 更新内容
    /// =========================================================================================================
    public class Backup : MaintenanceBase
    {
        /// <summary>
        /// Each member is both a column position in the table built by CreateDataTable and, through
        /// ToString, the key used to read the matching column alias from the GetDatabaseList query,
        /// so a renamed member must be matched by a renamed alias.
        /// </summary>
        public enum DataBaseInfoColIndex
        {
            DataBaseID,
            Name,
            RecoveryModel
        }

        /// <summary>
        /// Positions inside the object[] that BackupDataBase builds as { databaseName,
        /// backupFilePath, logPath, rebuildIndex } and DatabaseBackup_DoWork unpacks; both sides
        /// depend on this exact order.
        /// </summary>
        enum DatabaseBackupArgsIndex
        {
            DataBaseName,
            BackupFilePath,
            LogFilePath,
            ReBuildIndex
        }

        /// <summary>
        /// GetDatabaseList lists databases whose upper-cased name starts with either value.
        /// RemoveThunderbirdDatabaseInfo then drops any row whose name contains the second value
        /// anywhere, ignoring case.
        /// </summary>
        public const string BELRAFEN_DATABSE_NAME = "belrafen";
        public const string THUNDERBIRD_DATABSE_NAME = "Thunderbird";

        /// <summary>
        /// Weekday label cache filled once by CreateDayOfWeekDictionary; keys are ScheduleDayOfWeek
        /// member names and values are single-character Japanese weekday labels.
        /// </summary>
        private Dictionary<string, string> dicDispWeekDay
        {
            get;
            set;
        }
        /// <summary>
        /// These names are passed to schtasks /tn when tasks are created, run and deleted, and
        /// ExistsScheduleTask finds them by substring in the /query output.
        /// </summary>
        public const string BELRAFEN_TASK_SCHEDULE = "belrafenTaskScheduler";
        public const string BELRAFEN_REPEAT_SCHEDULE = "belrafenRepeatScheduler";
        /// <summary>
        /// Receives stdout lines from schtasks.exe through Output_DataReceived; ExistsScheduleTask
        /// clears it before each query, so it holds only the latest query's output.
        /// </summary>
        private List<string> _lTaskNameList = new List<string>();

        public Backup()
        {

        }

        #region バックアップ

        #region "データベースのバックアップ"
        /// ------------------------------------------------------------------
        /// <summary>
        ///     データベースのバックアップを処理する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns>なし</returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_データベースバックアップ
        /// 作成履歴:2013/09/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private void DatabaseBackup_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = (BackgroundWorker)sender;
            // Clears the progress and error state left by any earlier run on this instance;
            // ProgressMonitor reads both, and a stale error message would cancel this run at its
            // first step.
            ProgressPercentage = 0;
            SqlErrorMessage = string.Empty;

            // Values are read by position per DatabaseBackupArgsIndex; a changed array shape makes
            // these casts throw InvalidCastException.
            object[] args = (object[])e.Argument;
            string databaseName = (string)args[(int)DatabaseBackupArgsIndex.DataBaseName];
            string backupFilePath = (string)args[(int)DatabaseBackupArgsIndex.BackupFilePath];
            string logFilePath = (string)args[(int)DatabaseBackupArgsIndex.LogFilePath];
            bool reBuildIndex = (bool)args[(int)DatabaseBackupArgsIndex.ReBuildIndex];

            // The order is full backup, then log backup, then index rebuild. The log backup
            // follows the full backup in the same run; a step that set e.Cancel ends the run.
            DatabaseBackup(bw, e, databaseName, backupFilePath);
            if (e.Cancel)
            {
                return;
            }
            // BackupDataBase passes string.Empty when no log backup was requested, which is the
            // value tested here.
            if (logFilePath != string.Empty)
            {
                LogBackup(bw, e, databaseName, logFilePath);
            }
            if (e.Cancel)
            {
                return;
            }
            // The rebuild opens connections with no info-message handler, so its errors surface as
            // exceptions from the worker rather than through SqlErrorMessage and e.Cancel.
            if (reBuildIndex)
            {
                ReBuildIndex(bw, e, databaseName);
            }
        }
        /// ------------------------------------------------------------------
        /// <summary>
        /// シェルの実行中に出力が行われるたびに発生します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns>なし</returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_データベースバックアップ
        /// 作成履歴:2013/09/26 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private void Output_DataReceived(object sender, DataReceivedEventArgs e)
        {
            // Called once per output line on a thread-pool thread; the last call at end of stream
            // carries null, which ExistsScheduleTask skips through its IsNullOrEmpty test.
            _lTaskNameList.Add(e.Data);
        }

        /// ------------------------------------------------------------------
        /// <summary>
        ///     データベースを一覧を取得する。
        /// </summary>
        /// <returns>データベースを一覧</returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_データベースバックアップ
        /// 作成履歴:2013/09/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        public DataTable GetDatabaseList()
        {
            // The table is created before the try so the catch can return whatever rows were added
            // before a failure, or an empty table if the connection or query failed.
            DataTable dtDatabaseInfo = CreateDataTable(2, typeof(DataBaseInfoColIndex));
            try
            {
                StringBuilder sbQuery = new StringBuilder();
                sbQuery.AppendLine("SELECT ");
                sbQuery.AppendLine(" database_id AS DataBaseID, name AS Name, recovery_model_desc AS RecoveryModel");
                // The parameters below are upper-cased prefixes followed by %, so with UPPER(name)
                // the match ignores case: "Belrafen_Test" matches 'BELRAFEN%', while
                // "TestBelrafen" is not listed. Rows come back ordered by upper-cased name.
                sbQuery.AppendLine("FROM sys.databases WHERE UPPER(name) LIKE @pName1 OR UPPER(name) LIKE @pName2");
                sbQuery.AppendLine("ORDER BY UPPER(name)");

                // sys.databases lists every database of the instance, so the query runs in master
                // and does not need any belrafen database to exist.
                string connectionString = CreateConnectionString("master");

                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    var queryResult =
                        conn.Query(
                            sbQuery.ToString(),
                            new
                            {
                                pName1 = string.Format("{0}%", BELRAFEN_DATABSE_NAME.ToUpper()),
                                pName2 = string.Format("{0}%", THUNDERBIRD_DATABSE_NAME.ToUpper())
                            });

                    // Dapper's non-generic Query yields dynamic rows that implement
                    // IDictionary<string, object> keyed by the column aliases; the enum member
                    // names are used as those keys.
                    foreach (IDictionary<string, object> result in queryResult)
                    {
                        DataRow dr = dtDatabaseInfo.NewRow();
                        dr[(int)DataBaseInfoColIndex.DataBaseID] = result[DataBaseInfoColIndex.DataBaseID.ToString()];
                        dr[(int)DataBaseInfoColIndex.Name] = result[DataBaseInfoColIndex.Name.ToString()];
                        dr[(int)DataBaseInfoColIndex.RecoveryModel] = result[DataBaseInfoColIndex.RecoveryModel.ToString()];
                        dtDatabaseInfo.Rows.Add(dr);
                    }
                }
                return dtDatabaseInfo;
            }
            catch (Exception)
            {
                // Every exception is swallowed here, so the caller gets the same empty table
                // whether no database matched or the server could not be reached.
                return dtDatabaseInfo;
            }
        }



        /// ------------------------------------------------------------------
        /// <summary>
        ///     Thunderbirdで使用しているデータベースを非表示にする。
        /// </summary>
        /// <param name="dttDatabaseInfo">データベースを一覧</param>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_データベースバックアップ
        /// 作成履歴:2013/09/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        public DataTable RemoveThunderbirdDatabaseInfo(DataTable dttDatabaseInfo)
        {
            string name = string.Empty;
            DataRow dataRow = null;
            // Runs from the last row down because Delete on a row still in the Added state removes
            // it from Rows at once; counting downward keeps the indexes of the rows not yet
            // visited unchanged.
            for (int cnt = dttDatabaseInfo.Rows.Count - 1; 0 <= cnt; cnt--)
            {
                dataRow = dttDatabaseInfo.Rows[cnt];
                name = Convert.ToString(dataRow[(int)DataBaseInfoColIndex.Name]);
                // This is a containment test, not a prefix test: a name such as
                // "CopyOfThunderbird" is removed as well, although GetDatabaseList selects only
                // names starting with the value.
                if (name.IndexOf(THUNDERBIRD_DATABSE_NAME, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    dataRow.Delete();
                }
            }
            // Commits the deletions so rows marked Deleted leave Rows; the caller's table is
            // changed in place and the same instance is returned.
            dttDatabaseInfo.AcceptChanges();
            return dttDatabaseInfo;
        }

        /// ------------------------------------------------------------------
        /// <summary>
        ///     曜日の表示名辞書を作成する。
        /// </summary>
        /// <returns>曜日の表示名辞書</returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_データベースバックアップ
        /// 作成履歴:2013/09/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        public Dictionary<string, string> CreateDayOfWeekDictionary()
        {
            // Built only on the first call; later calls return the same instance, so any change a
            // caller makes to the returned dictionary also affects CreateDayOfWeek.
            if (dicDispWeekDay == null)
            {
                dicDispWeekDay = new Dictionary<string, string>();
                dicDispWeekDay[ScheduleDayOfWeek.Sunday.ToString()] = "日";
                dicDispWeekDay[ScheduleDayOfWeek.Monday.ToString()] = "月";
                dicDispWeekDay[ScheduleDayOfWeek.Tuesday.ToString()] = "火";
                dicDispWeekDay[ScheduleDayOfWeek.Wednesday.ToString()] = "水";
                dicDispWeekDay[ScheduleDayOfWeek.Thursday.ToString()] = "木";
                dicDispWeekDay[ScheduleDayOfWeek.Friday.ToString()] = "金";
                dicDispWeekDay[ScheduleDayOfWeek.Saturday.ToString()] = "土";
            }

            return dicDispWeekDay;
        }
        #endregion







        #region "バーチャルサーバー一覧の取得"
        /// ------------------------------------------------------------------
        /// <summary>
        /// 添付ファイル保存先パスからバーチャルサーバー一覧を取得します。
        /// </summary>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_添付ファイルバックアップ
        /// 作成履歴:2013/09/30 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        public string[] GetVirtualServerNames()
        {

            // A missing temp root, like an empty one below, yields a one-element array holding
            // string.Empty rather than an empty array, so callers always get at least one entry.
            string rootFolderPath = SystemSettingHelper.GetDefaultTempFolderPath();
            if (!Directory.Exists(rootFolderPath))
            {
                return new string[] { string.Empty };
            }

            // バーチャルサーバーフォルダの一覧を取得
            string[] virtualServerPaths = Directory.GetDirectories(rootFolderPath, "*",
                                                                   SearchOption.TopDirectoryOnly);
            var virtualServerPath = string.Empty;

            // Replaces each full path in place with its last segment, for example "...\VS01"
            // becomes "VS01"; the order is whatever Directory.GetDirectories returned, with no
            // sorting.
            for (var index = 0; index < virtualServerPaths.Length; index++)
            {
                virtualServerPath = virtualServerPaths[index];
                virtualServerPaths[index] = Path.GetFileName(virtualServerPath);
            }
            if (0 >= virtualServerPaths.Length)
            {
                return new string[] { string.Empty };
            }
            return virtualServerPaths;
        }
        #endregion
        #region "スケジュールバックアップ情報取得"
        /// ------------------------------------------------------------------
        /// <summary>
        ///  スケジュールバックアップ情報を返却する
        /// </summary>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_データベースバックアップ
        /// 作成履歴:2013/09/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        public DataSet ReadScheduleInfo()
        {
            try
            {
                string filePath = GetXmlFilePath(MaintenanceFileType.BackupSchedule);
                DataSet dsSetting = XmlHelper.Read(filePath);
                // An existing file with no tables is treated the same as a missing one: both
                // produce the empty schedule.
                if (dsSetting.Tables.Count == 0)
                {
                    dsSetting = CreateEmptyScheduleInfo();
                }
                return dsSetting;
            }
            catch (FileNotFoundException)
            {
                // Only a missing file gives the empty schedule. A file that cannot be read throws,
                // so that saving a schedule never replaces it with an empty one.
                return CreateEmptyScheduleInfo();
            }
        }

        /// ------------------------------------------------------------------
        /// <summary>
        /// 入力されたスケジュール情報を保存する
        /// </summary>
        /// <param name="targetID">選択リストID</param>
        /// <param name="backupType">バックアップ種別</param>
        /// <param name="databaseName">データベース名</param>
        /// <param name="logBackup">ログファイルのバックアップ実行有無</param>
        /// <param name="rebuildIndex">索引の再構築実行有無</param>
        /// <param name="virtualServerName">バーチャルサーバー名</param>
        /// <param name="comment">コメント</param>
        /// <param name="scheduleType">ScheduleType</param>
        /// <param name="scheduleTime">指定時間</param>
        /// <param name="dayOfWeek">曜日</param>
        /// <param name="targetDay">日付</param>
        /// <param name="intervalTime">周期時間</param>
        /// <param name="executionTimeFrom">開始日時</param>
        /// <param name="executionTimeTo">終了日時</param>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_バックアップスケジュール
        /// 作成履歴:2013/09/30 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        public void SaveSchedule(int targetID, BackupType backupType, string databaseName
                                 , bool logBackup, bool rebuildIndex, string virtualServerName, string comment
                                 , Interval scheduleType, DateTime scheduleTime, string dayOfWeek
                                 , string targetDay, int intervalTime, DateTime executionTimeFrom,
                                 DateTime executionTimeTo)
        {
            // The whole schedule set is read, changed and rewritten in one pass; when no file
            // exists, ReadScheduleInfo supplies an empty table, so the first save creates the
            // file.
            using (DataSet dsSetting = ReadScheduleInfo())
            {
                DataTable dttScheduleData = dsSetting.Tables[BACKUP_SCHEDULE_TABLE_NAME];

                // targetID is a row index into the schedule table, with -1 meaning a new row; an
                // index past the last row throws IndexOutOfRangeException. Edited rows keep their
                // stored LastExecutionTime.
                DataRow dataRow = targetID != -1 ? dttScheduleData.Rows[targetID] : dttScheduleData.NewRow();
                dataRow[(int)XmlScheduleColIndex.Action] = backupType.ToString();
                dataRow[(int)XmlScheduleColIndex.DatabaseName] = databaseName;
                dataRow[(int)XmlScheduleColIndex.IntervalType] = scheduleType.ToString();
                dataRow[(int)XmlScheduleColIndex.Weeks] = dayOfWeek;
                dataRow[(int)XmlScheduleColIndex.Days] = targetDay;
                // Only the time of day is kept, as "HH:mm" text; 9:05 pm becomes "21:05" and the
                // date part is dropped. GetScheduleContent depends on this colon format.
                dataRow[(int)XmlScheduleColIndex.ExecutionTime] = scheduleTime.ToString("HH:mm");
                dataRow[(int)XmlScheduleColIndex.IntervalHour] = intervalTime;
                dataRow[(int)XmlScheduleColIndex.StartTime] = executionTimeFrom.ToString("HH:mm");
                dataRow[(int)XmlScheduleColIndex.FinishTime] = executionTimeTo.ToString("HH:mm");
                // Flags are stored as "True"/"False" text, which CreateDatabaseBackupContent reads
                // back with Convert.ToBoolean.
                dataRow[(int)XmlScheduleColIndex.Log] = logBackup.ToString();
                dataRow[(int)XmlScheduleColIndex.Index] = rebuildIndex.ToString();
                dataRow[(int)XmlScheduleColIndex.VirtualServerName] = virtualServerName;
                dataRow[(int)XmlScheduleColIndex.Comment] = comment;
                // A saved schedule always starts with its running flag off, even when the row
                // being edited had it set.
                dataRow[(int)XmlScheduleColIndex.ActionFlag] = false.ToString();
                if (targetID == -1)
                {
                    // new DateTime() equals DateTime.MinValue and marks a schedule that has never
                    // run.
                    dataRow[(int)XmlScheduleColIndex.LastExecutionTime] = new DateTime();
                    dttScheduleData.Rows.Add(dataRow);
                }
                WriteXml(dsSetting, MaintenanceFileType.BackupSchedule);
            }
            // Runs after the file is written and the DataSet's using block has ended, so the tasks
            // are created and started only once the new schedule is on disk.
            StartScheduleTask();
        }



        /// ------------------------------------------------------------------
        /// <summary>
        ///	 バックアップのスケジュールタスクを削除する
        /// </summary>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_バックアップスケジュール
        /// 作成履歴:2013/0/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        public void DeleteScheduleTask()
        {
            //スケジュールタスクがなければ終了する
            if (!ExistsScheduleTask())
            {
                // Also reached when only one of the two tasks exists, since ExistsScheduleTask
                // reports true only when both names are found; neither task is deleted then.
                return;
            }

            // /f skips schtasks' confirmation prompt, which a hidden process with no window could
            // not answer.
            string scheduleArgument = string.Format("/delete /tn {0} /f",BELRAFEN_TASK_SCHEDULE);
            ExecuteSchtasks(scheduleArgument, false);
            string repeatArgument = string.Format("/delete /tn {0} /f", BELRAFEN_REPEAT_SCHEDULE);
            ExecuteSchtasks(repeatArgument, false);
        }

        /// ------------------------------------------------------------------
        /// <summary>
        /// スケジュール内容メソッド
        /// </summary>
        /// <param name="scheduleRow">対象スケジュール情報</param>
        /// <returns>対象スケジュール内容</returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_バックアップスケジュール
        /// 作成履歴:2013/10/25 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        public string GetScheduleContent(DataRow scheduleRow)
        {
            // The four interval checks below are independent ifs; an IntervalType matching none of
            // them leaves the result as string.Empty. The direct string casts throw
            // InvalidCastException on a DBNull cell.
            string scheduleContent = string.Empty;
            string executionString = (string)scheduleRow[(int)XmlScheduleColIndex.ExecutionTime];
            string intervalType = (string)scheduleRow[(int)XmlScheduleColIndex.IntervalType];
            //周期が時間指定の場合
            if (intervalType == Interval.Hour.ToString())
            {
                // Example: StartTime "08:00", FinishTime "20:00" and IntervalHour "3" give
                // "08時00分～20時00分までの間、3時間毎に実行"; replacing the colon and appending 分 turns "HH:mm"
                // into hours and minutes.
                string intervalHour = (string)scheduleRow[(int)XmlScheduleColIndex.IntervalHour];
                string start = ((string)scheduleRow[(int)XmlScheduleColIndex.StartTime]).Replace(":", "時");
                string finish = ((string)scheduleRow[(int)XmlScheduleColIndex.FinishTime]).Replace(":", "時");

                scheduleContent = string.Format("{0}分～{1}分までの間、{2}時間毎に実行", start, finish, intervalHour);
            }

            //日単位の場合
            if (intervalType == Interval.Day.ToString())
            {
                // "07:30" becomes "毎日 07時30分 に実行".
                scheduleContent = string.Format("毎日 {0}分 に実行", executionString.Replace(":", "時"));
            }

            //週単位の場合
            if (intervalType == Interval.Week.ToString())
            {
                // Weeks holds comma-separated ScheduleDayOfWeek names; "Monday,Thursday" at
                // "07:30" gives "毎週 月,木 曜日の07時30分 に実行".
                string actionString = CreateDayOfWeek((string)scheduleRow[(int)XmlScheduleColIndex.Weeks]);
                scheduleContent = string.Format("毎週 {0} 曜日の{1}分 に実行", actionString, executionString.Replace(":", "時"));
            }

            //月単位の場合
            if (intervalType == Interval.Month.ToString())
            {
                //月末の場合
                string actionString = (string)scheduleRow[(int)XmlScheduleColIndex.Days];
                // Any value other than "99" is shown as a day number: "15" at "07:30" gives "毎月
                // 15日 07時30分 に実行", and "99" gives "毎月 月末 07時30分 に実行".
                actionString = actionString == "99" ? "月末 " : string.Format("{0}日 ", actionString);

                scheduleContent = string.Format("毎月 {0}{1}分 に実行", actionString, executionString.Replace(":", "時"));
            }
            return scheduleContent;
        }

        /// ------------------------------------------------------------------
        /// <summary>
        ///	バックアップ内容を作成します。
        /// </summary>
        /// <param name="scheduleRow">対象スケジュール情報</param>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_バックアップスケジュール
        /// 作成履歴:2013/0/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        public string GetBackupContent(DataRow scheduleRow)
        {
            // Enum.Parse throws ArgumentException when the stored Action text is not a BackupType
            // name; a valid name outside the three cases below leaves the content empty.
            string backupTypeString = Convert.ToString(scheduleRow[(int)XmlScheduleColIndex.Action]);
            var backupType = (BackupType)System.Enum.Parse(typeof(BackupType), backupTypeString);

            string backupContent = string.Empty;
            switch (backupType)
            {
                case BackupType.Database:
                    backupContent = CreateDatabaseBackupContent(scheduleRow);
                    break;

                case BackupType.ProgramFile:
                    backupContent = CreateProgramFileBackupContent(scheduleRow);
                    break;

                case BackupType.AttachmentFile:
                    backupContent = CreateAttachmentFileBackupContent(scheduleRow);
                    break;
            }
            return backupContent;
        }

        #region スケジュール編集
        /// ------------------------------------------------------------------
        /// <summary>
        /// 空データセットを作成する
        /// </summary>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_バックアップスケジュール
        /// 作成履歴:2013/09/30 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private DataSet CreateEmptyScheduleInfo()
        {
            // The table carries BACKUP_SCHEDULE_TABLE_NAME, so SaveSchedule's lookup by that name
            // finds it when no schedule file exists yet.
            using (DataSet emptyDataSet = new DataSet())
            {
                emptyDataSet.Tables.Add(CreateDataTable(14, typeof(XmlScheduleColIndex), BACKUP_SCHEDULE_TABLE_NAME));
                return emptyDataSet;
            }
        }
        #endregion
        #endregion
        #endregion

        #region バックアップ実行

        #region データベースバックアップ
        /// ------------------------------------------------------------------
        /// <summary>
        /// バックアップフォルダの取得
        /// </summary>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_バックアップスケジュール
        /// 作成履歴:2013/09/30 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private string GetBackupFolderPath(SystemSettingHelper.XmlConfigColIndex configIndex)
        {
            // Any failure reading the setting yields string.Empty; the path builders then combine
            // an empty folder with the file name, which gives a bare relative file name.
            try
            {
                string backUpFolderPath = Convert.ToString(SystemSettingHelper.GetSystemSettingValue(configIndex));
                return backUpFolderPath;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Each backup type has its own retention setting, and the default branch falls back to the
        /// database setting; Convert.ToInt32 throws when the stored value is not numeric.
        /// </summary>
        private int GetMaxHistoryCount(BackupType backupType)
        {
            SystemSettingHelper.XmlConfigColIndex configIndex;
            switch (backupType)
            {
                case BackupType.Database:
                    configIndex = SystemSettingHelper.XmlConfigColIndex.MaxHistoryCountDatabase;
                    break;
                case BackupType.ProgramFile:
                    configIndex = SystemSettingHelper.XmlConfigColIndex.MaxHistoryCountProgram;
                    break;
                case BackupType.AttachmentFile:
                    configIndex = SystemSettingHelper.XmlConfigColIndex.MaxHistoryCountFile;
                    break;
                default:
                    configIndex = SystemSettingHelper.XmlConfigColIndex.MaxHistoryCountDatabase;
                    break;
            }
            return Convert.ToInt32(SystemSettingHelper.GetSystemSettingValue(configIndex));
        }

        private DataTable DeleteBackupHistory(DataTable dtHistory, BackupType backupType, string dataBaseName)
        {
            // Keeps only scheduled runs of this backup type and database name, so manual
            // (Instancy) entries are never pruned here. Program-file runs pass string.Empty and
            // match rows with an empty DatabaseName.
            var dv = dtHistory.DefaultView;
            dv.RowFilter = string.Format("{0} = '{1}' AND {2} = '{3}' AND {4} = '{5}'", typeof(BackupType).Name, backupType.ToString(),
                    XmlHistoryColIndex.Action.ToString(), ExecutionType.Schedule.ToString(), XmlHistoryColIndex.DatabaseName.ToString(), dataBaseName);
            // Newest first, so the loop below, which starts at the end of the view, removes the
            // oldest entries first; the "yyyy/MM/dd HH:mm:ss" text that WriteBackupHistory writes
            // sorts in time order.
            dtHistory.DefaultView.Sort = "Executiontime DESC";
            dtHistory.DefaultView.AllowDelete = true;

            var maxHistoryCount = GetMaxHistoryCount(backupType);

            var historyCount = dtHistory.DefaultView.Count;
            // One extra row is removed to make room for the entry the caller adds next. With a
            // limit of 5 and 7 matching rows, 3 are deleted, leaving 4, and the new entry makes 5;
            // with 3 rows the count is -1 and nothing is removed.
            var deleteCount = (historyCount - maxHistoryCount) + 1;
            if (deleteCount <= 0)
            {
                return dtHistory;
            }

            DataRowView dvRow = null;
            int deleted = 0;

            // Deleting a row drops it from the view, whose default filter shows current rows only;
            // since each deleted row sits at the end, the indexes of the rows still to visit do
            // not shift.
            for (int cnt = historyCount - 1; 0 <= cnt; cnt--)
            {
                if (deleted == deleteCount)
                {
                    break;
                }

                dvRow = dtHistory.DefaultView[cnt];

                switch (backupType)
                {
                    case BackupType.Database:
                        // The files are deleted before the history row; if a file deletion throws,
                        // the exception leaves before the row is removed and before anything is
                        // written back.
                        DeleteDatabaseBackup(dvRow.Row);
                        break;
                    case BackupType.ProgramFile:
                    case BackupType.AttachmentFile:
                        DeleteBackupFile((string)dvRow.Row[(int)XmlHistoryColIndex.BackupFilePath]);
                        break;
                }
                dvRow.Row.Delete();
                deleted++;
            }
            // Commits the deletions so the rows are gone before WriteBackupHistory adds the new
            // row and rewrites the file.
            dtHistory.AcceptChanges();
            return dtHistory;
        }

        private string CreateDayOfWeek(string weekList)
        {
            var dictionary = CreateDayOfWeekDictionary();
            // Every token must be a key of the weekday dictionary; an unknown or blank token, as
            // an empty Weeks value would give, throws KeyNotFoundException. Output keeps the input
            // order.
            string[] weeks = weekList.Split(',');

            StringBuilder sbWeeks = new StringBuilder();
            foreach (string week in weeks)
            {
                if (sbWeeks.Length == 0)
                {
                    sbWeeks.Append(dictionary[week]);
                }
                else
                {
                    sbWeeks.AppendFormat(",{0}", dictionary[week]);
                }
            }
            return sbWeeks.ToString();
        }




        /// ------------------------------------------------------------------
        /// <summary>
        /// 経過モニター更新
        /// </summary>
        /// <param name="bw">BackgroundWorker</param>
        /// <param name="e">バックグラウンドワーカー(DoWorkEventArgs)</param>
        /// <param name="processMessage">経過モニターテキスト</param>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_データベースバックアップ
        /// 作成履歴:2013/09/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private void ProgressMonitor(BackgroundWorker bw, DoWorkEventArgs e, string processMessage)
        {
            // The progress bar is simulated. It steps from 0 up to ProgressPercentage, 50 ms per
            // step. The SQL statement has already finished by the time this runs, so the loop only
            // paces the dialog. A SQL error message set by the info-message handler cancels the
            // worker partway, or at the end when no percentage arrived before the error.
            for (int i = 0; i < ProgressPercentage; i++)
            {
                // At 50 ms per step, a percentage of 100 adds about five seconds after the SQL
                // statement has already returned; the reported values run from 0 to
                // ProgressPercentage - 1.
                System.Threading.Thread.Sleep(50);

                if (!string.IsNullOrEmpty(SqlErrorMessage))
                {
                    e.Cancel = true;
                    return;
                }
                bw.ReportProgress(i, processMessage);
            }
            if (!string.IsNullOrEmpty(SqlErrorMessage))
            {
                e.Cancel = true;
            }
        }

        /// ------------------------------------------------------------------
        /// <summary>
        /// データベースファイルのフルパスを作成する。
        /// </summary>
        /// <param name="databaseName">データベース名</param>
        /// <param name="backUpDirPath">バックアップ先のディレクトリ</param>
        /// <param name="now">バックアップ実行日時</param>
        /// <param name="isLog">ログファイルか否か</param>
        /// <returns>データベースファイルのフルパス</returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_データベースバックアップ
        /// 作成履歴:2013/09/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private string CreateDatabaseBackupFilePath(string databaseName, string backUpDirPath, string now, bool isLog)
        {
            // Example: database "belrafen1" at 201401011230 gives belrafen1_201401011230_0.bak, or
            // belrafen1_log_201401011230_0.trn for a log backup.
            var fileNameFormatBase = isLog ? "{0}_log_{1}" : "{0}_{1}";
            var fileNameFormatExt = isLog ? "{0}_{1}.trn" : "{0}_{1}.bak";

            string fileNameBase = string.Format(fileNameFormatBase, databaseName, now);
            string backupFilePath = "";

            // Tries suffixes 0 through 100, or 101 candidates; when every one already exists the
            // method returns string.Empty, which the caller uses as the backup path.
            for (int i = 0; i <= 100; i++)
            {
                backupFilePath = Path.Combine(backUpDirPath, string.Format(fileNameFormatExt, fileNameBase, i));
                if (!ExistDatabaseBackupFile(backupFilePath))
                {
                    return backupFilePath;
                }
            }
            return string.Empty;
        }

        /// ------------------------------------------------------------------
        /// <summary>
        /// データベースのバックアップを実行する
        /// </summary>
        /// <param name="bw">BackgroundWorker</param>
        /// <param name="e">バックグラウンドワーカー(DoWorkEventArgs)</param>
        /// <param name="databaseName">データベース名</param>
        /// <param name="backUpFilePath">バックアップファイルパス</param>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_データベースバックアップ
        /// 作成履歴:2013/09/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private void DatabaseBackup(BackgroundWorker bw, DoWorkEventArgs e, string databaseName, string backUpFilePath)
        {
            // The BACKUP statement runs synchronously to completion before ProgressMonitor starts,
            // so cancelling the dialog cannot interrupt the backup itself.
            DatabaseBackup(databaseName, backUpFilePath);
            ProgressMonitor(bw, e, "データベースをバックアップしています。");
        }


        /// ------------------------------------------------------------------
        /// <summary>
        /// データベースのバックアップを実行する
        /// </summary>
        /// <param name="databaseName">データベース名</param>
        /// <param name="backUpFilePath">バックアップファイルパス</param>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_データベースバックアップ
        /// 作成履歴:2013/12/09 orange対応 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private void DatabaseBackup(string databaseName, string backUpFilePath)
        {
            // STATS=1 makes SQL Server send a progress message at each percent through
            // InfoMessage. COMPRESSION is added only when IsCompressable accepts the server
            // version and edition, which costs one more connection to master before each backup.
            var sqlText = IsCompressable() ? "BACKUP DATABASE @databaseName TO DISK = @backupPath WITH STATS=1, COMPRESSION" : "BACKUP DATABASE @databaseName TO DISK = @backupPath WITH STATS=1";

            // The database name and target path are sent as parameters; BACKUP accepts variables
            // for both, so no SQL text is built from them.
            string connectionString = CreateConnectionString("master", MAINTENANCE_CONNECTION_TIMEOUT);
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                // With this set, server errors of severity 16 or lower arrive as InfoMessage
                // events instead of a SqlException, so Execute can return normally after a failed
                // backup and callers must check SqlErrorMessage. The handler is attached before
                // Execute so no message is missed.
                conn.FireInfoMessageEventOnUserErrors = true;
                conn.InfoMessage += SqlConnection_Massage;
                conn.Execute(
                    sqlText,
                    new
                    {
                        databaseName = databaseName,
                        backupPath = backUpFilePath
                    },
                    commandTimeout: MAINTENANCE_CONNECTION_TIMEOUT);
            }
        }


        /// ------------------------------------------------------------------
        /// <summary>
        /// ログファイルのバックアップを実行する
        /// </summary>
        /// <param name="bw">BackgroundWorker</param>
        /// <param name="e">バックグラウンドワーカー(DoWorkEventArgs)</param>
        /// <param name="databaseName">データベース名</param>
        /// <param name="logFilePath">ログファイルパス</param>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_データベースバックアップ
        /// 作成履歴:2013/09/24 新規作成
        /// 改訂履歴:YYYY/MM/DD シミュレーションバーの実処理と疑似処理のずれ修正
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private void LogBackup(BackgroundWorker bw, DoWorkEventArgs e, string databaseName, string logFilePath)
        {
            LogBackup(databaseName, logFilePath);
            ProgressMonitor(bw, e, "トランザクションログをバックアップしています。");
        }


        /// ------------------------------------------------------------------
        /// <summary>
        /// ログファイルのバックアップを実行する
        /// </summary>
        /// <param name="databaseName">データベース名</param>
        /// <param name="logFilePath">ログファイルパス</param>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_データベースバックアップ
        /// 作成履歴:2013/12/09 orange対応 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private void LogBackup(string databaseName, string logFilePath)
        {
            // SQL Server accepts a log backup only under the full or bulk-logged recovery model
            // (the RecoveryModel column of GetDatabaseList shows it); under simple recovery the
            // refusal arrives as an info message.
            var sqlText = "BACKUP LOG @databaseName TO DISK = @backupPath WITH STATS=1";

            string connectionString = CreateConnectionString("master", MAINTENANCE_CONNECTION_TIMEOUT);
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                conn.FireInfoMessageEventOnUserErrors = true;
                conn.InfoMessage += SqlConnection_Massage;
                conn.Execute(
                    sqlText,
                    new
                    {
                        databaseName = databaseName,
                        backupPath = logFilePath
                    },
                    commandTimeout: MAINTENANCE_CONNECTION_TIMEOUT);
            }
        }

        /// ------------------------------------------------------------------
        /// <summary>
        /// インデックスの再構築を実行する
        /// </summary>
        /// <param name="bw">BackgroundWorker</param>
        /// <param name="e">バックグラウンドワーカー(DoWorkEventArgs)</param>
        /// <param name="databaseName">データベース名</param>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_データベースバックアップ
        /// 作成履歴:2013/09/24 新規作成
        /// 改訂履歴:YYYY/MM/DD シミュレーションバーの実処理と疑似処理のずれ修正
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private void ReBuildIndex(BackgroundWorker bw, DoWorkEventArgs e, string databaseName)
        {
            // Tables are listed first so the percentage can be computed; each table then gets its
            // own connection opened in the target database.
            List<string> tableList = GetTableList(databaseName);
            int sumTable = tableList.Count;
            int nowCount = 1;

            var connectionString = CreateConnectionString(databaseName, MAINTENANCE_CONNECTION_TIMEOUT);

            foreach (string tableName in tableList)
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    // The name is bracketed with every ']' doubled, so a table named "a]b" becomes
                    // [a]]b]. sys.tables supplies no schema, so the name resolves against the
                    // login's default schema.
                    var query = string.Format("ALTER INDEX ALL ON [{0}] REBUILD", tableName.Replace("]", "]]"));
                    conn.Execute(query, commandTimeout: MAINTENANCE_CONNECTION_TIMEOUT);
                }

                System.Threading.Thread.Sleep(10);
                //経過モニター更新
                var percentage = (int)Math.Floor(nowCount / (decimal)sumTable * 100);
                nowCount++;
                bw.ReportProgress(percentage, "インデックスを再構築しています。");
            }
        }

        /// <summary>
        /// The same rebuild without progress reporting, used by the scheduled database backup,
        /// which has no BackgroundWorker.
        /// </summary>
        private void ReBuildIndex(string databaseName)
        {
            List<string> tableList = GetTableList(databaseName);

            var connectionString = CreateConnectionString(databaseName, MAINTENANCE_CONNECTION_TIMEOUT);

            foreach (string tableName in tableList)
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    var query = string.Format("ALTER INDEX ALL ON [{0}] REBUILD", tableName.Replace("]", "]]"));
                    conn.Execute(query, commandTimeout: MAINTENANCE_CONNECTION_TIMEOUT);
                }
            }
        }

        /// ------------------------------------------------------------------
        /// <summary>
        /// パラメータで指定されたデータベース名に設定されているテーブルの一覧を取得する
        /// </summary>
        /// <param name="databaseName">データベース名</param>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_データベースバックアップ
        /// 作成履歴:2013/09/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 使用しない引数を削除
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private List<string> GetTableList(string databaseName)
        {
            List<string> tableList = new List<string>();
            var connectionString = CreateConnectionString(databaseName, MAINTENANCE_CONNECTION_TIMEOUT);

            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();

                // Connecting to databaseName is what limits sys.tables to that database's tables.
                var query = conn.Query<string>("SELECT name FROM sys.tables");
                tableList = query.ToList();
            }
            return tableList;
        }

        #endregion

        #region プログラムファイルバックアップ
        /// ------------------------------------------------------------------
        /// <summary>
        /// 取得履歴を削除する。
        /// </summary>
        /// <param name="historyRow">履歴情報</param>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_プログラムファイルバックアップ
        /// 作成履歴:2013/09/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private void DeleteDatabaseBackup(DataRow historyRow)
        {
            //データベースバックアップファイル削除
            DeleteDatabaseBackupFile((string)historyRow[(int)XmlHistoryColIndex.BackupFilePath]);

            //ログファイル削除
            string logPath = (string)historyRow[(int)XmlHistoryColIndex.LogFilePath];
            // WriteBackupHistory stores an empty log path for runs without a log backup and for
            // failed runs, so only a real log file is deleted here.
            if (!string.IsNullOrEmpty(logPath))
            {
                //データベースバックアップファイル削除
                DeleteDatabaseBackupFile(logPath);
            }
        }

        /// ------------------------------------------------------------------
        /// <summary>
        ///     バックアップファイルのフルパスを作成する。
        /// </summary>
        /// <param name="backUpDirPath">バックアップ先のディレクトリ</param>
        /// <param name="isProgramFile">true:プログラムファイルバックアップ false:添付ファイルバックアップ</param>
        /// <returns>バックアップファイルのフルパス</returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_プログラムファイルバックアップ
        /// 作成履歴:2013/09/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private string CreateProgramBackupFilePath(string backUpDirPath, bool isProgramFile)
        {
            // At 12:30 on 2014-01-01 the first candidate is "ProgramFile_201401011230_0.zip";
            // further backups within the same minute take _1, _2 and so on, up to _100, after
            // which string.Empty is returned.
            var fileNameFormat = isProgramFile ? "ProgramFile_{0}_{1}.zip" : "AttachmentFile_{0}_{1}.zip";
            string backupFilePath = "";

            string backupTimeStamp = DateTime.Now.ToString("yyyyMMddHHmm");

            for (int i = 0; i <= 100; i++)
            {
                backupFilePath = Path.Combine(backUpDirPath, string.Format(fileNameFormat, backupTimeStamp, i));
                if (!File.Exists(backupFilePath))
                {
                    return backupFilePath;
                }
            }
            return string.Empty;
        }

        /// ------------------------------------------------------------------
        /// <summary>
        ///     プログラムファイルバックアップの対象ファイルの選択条件を作成する。
        /// </summary>
        /// <param name="programPath">プログラムフォルダ</param>
        /// <returns>選択条件</returns>
        /// ------------------------------------------------------------------
        private string CreateProgramSelectionCriteria(string programPath)
        {
            // The result is a DotNetZip selection expression that leaves out every file under
            // belrafen\temp and the .xml files of the MaintenanceTool folder. For "D:\App" it
            // reads "(name != D:\App\belrafen\temp\*.* AND name !=
            // D:\App\belrafen\include\exe\MaintenanceTool\*.xml)".
            string tempPath = Path.Combine(programPath, "belrafen\\temp");
            string maintenanceToolPath = Path.Combine(programPath, "belrafen\\include\\exe\\MaintenanceTool");
            return string.Format("(name != {0}\\*.* AND name != {1}\\*.xml)", tempPath, maintenanceToolPath);
        }

        /// ------------------------------------------------------------------
        /// <summary>
        /// 取得履歴をXMLファイルに記録する。
        /// </summary>
        /// <param name="backupType">バックアップ種別</param>
        /// <param name="databaseName">データベース名</param>
        /// <param name="action">アクション</param>
        /// <param name="backupDateTime">バックアップ日時</param>
        /// <param name="comment">コメント</param>
        /// <param name="backupFilePath">バックアップファイル保存先</param>
        /// <param name="logFilePath">ログファイル保存先</param>
        /// <param name="result">処理結果 true:成功 false:失敗</param>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_プログラムファイルバックアップ
        /// 作成履歴:2013/09/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        public void WriteBackupHistory(BackupType backupType, string databaseName, ExecutionType action,
                                       DateTime backupDateTime, string comment, string backupFilePath, string logFilePath,
                                       bool result)
        {
            using (DataSet dataSet = ReadBackupHistory())
            {


                // Only scheduled runs prune older history before appending; manual runs append
                // without any limit.
                DataTable dttHistroyData = action == ExecutionType.Schedule ? DeleteBackupHistory(dataSet.Tables[(int)MaintenanceBase.XmlDocumentIndex.HistroyData], backupType, databaseName) : dataSet.Tables[(int)MaintenanceBase.XmlDocumentIndex.HistroyData];

                DataRow dr = dttHistroyData.NewRow();
                dr[(int)XmlHistoryColIndex.BackupType] = backupType.ToString();
                dr[(int)XmlHistoryColIndex.DatabaseName] = databaseName;
                dr[(int)XmlHistoryColIndex.Action] = action.ToString();
                // This fixed format is what DeleteBackupHistory sorts on to find the oldest
                // entries.
                dr[(int)XmlHistoryColIndex.Executiontime] = backupDateTime.ToString("yyyy/MM/dd HH:mm:ss");
                dr[(int)XmlHistoryColIndex.Comment] = comment;
                // A failed run keeps no file paths, so its history row points at no backup file.
                dr[(int)XmlHistoryColIndex.BackupFilePath] = result ? backupFilePath : string.Empty;
                dr[(int)XmlHistoryColIndex.LogFilePath] = result ? logFilePath : string.Empty;
                dr[(int)XmlHistoryColIndex.Result] = result;

                dttHistroyData.Rows.Add(dr);

                // The whole history file is rewritten, pruned rows included.
                WriteXml(dataSet, MaintenanceFileType.BackupHistory);
            }
        }
        #endregion

        #region "スケジュールバックアップ"
        /// ------------------------------------------------------------------
        /// <summary>
        /// スケジュール情報の実行フラグを変更します。
        /// </summary>
        /// <param name="targetID">選択リストID</param>
        /// <param name="bActionFlag">フラグ</param>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_データベースバックアップ
        /// 作成履歴:2013/09/30 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private void EditActionFlag(int targetID, bool bActionFlag)
        {
            // Stores "True"/"False" in the row at targetID; the scheduled runs set it true before
            // any work and false in their finally blocks, so it stays true only during a run or
            // after a process that ended partway.
            EditXmlData(MaintenanceFileType.BackupSchedule, BACKUP_SCHEDULE_TABLE_NAME
                           , targetID, (int)XmlScheduleColIndex.ActionFlag, bActionFlag.ToString());
    }

        /// ------------------------------------------------------------------
        /// <summary>
        /// 最終実行時間を変更します。
        /// </summary>
        /// <param name="targetID">選択リストID</param>
        /// <param name="lastExecutionTime">実行時間</param>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_データベースバックアップ
        /// 作成履歴:2013/09/30 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private void EditLastExecutionTime(int targetID, DateTime lastExecutionTime)
        {
            // DateTime.ToString() with no format uses the current culture, unlike the fixed
            // formats used for the other stored times.
            EditXmlData(MaintenanceFileType.BackupSchedule, BACKUP_SCHEDULE_TABLE_NAME
                           , targetID, (int)XmlScheduleColIndex.LastExecutionTime, lastExecutionTime.ToString());
        }

        /// ------------------------------------------------------------------
        /// <summary>
        ///	 バックアップのスケジュール実行タスク作成と起動を行う
        /// </summary>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_バックアップスケジュール
        /// 作成履歴:2013/0/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private void StartScheduleTask()
        {
            // Tasks are created first so the /run commands below have tasks to start.
            CreateScheduleTask();

            //起動している場合は終了
            if (Process.GetProcessesByName("belrafen.Scheduler").Length >= 1)
            {
                return;
            }

            // Reached only when no belrafen.Scheduler process is running; /run starts both tasks
            // at once instead of waiting for their next trigger.
            string scheduleArgument = string.Format("/run /tn {0}", BELRAFEN_TASK_SCHEDULE);
            ExecuteSchtasks(scheduleArgument, false);
            string repeatArgument = string.Format("/run /tn {0}", BELRAFEN_REPEAT_SCHEDULE);
            ExecuteSchtasks(repeatArgument, false);
        }

        /// ------------------------------------------------------------------
        /// <summary>
        ///	 バックアップのスケジュールタスクを作成する
        /// </summary>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_バックアップスケジュール
        /// 作成履歴:2013/0/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private void CreateScheduleTask()
        {
            //スケジュールタスクがなければ作成する
            if (ExistsScheduleTask())
            {
                // Skipped only when both tasks exist; if just one exists, both /create commands
                // below run.
                return;
            }
            // The scheduler executable is looked up in the same folder as the running
            // application's executable.
            string schedulerPath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "belrafen.Scheduler.exe");
            
            // Two tasks run the scheduler executable as SYSTEM: one at system start, and one every
            // 60 minutes. The path is quoted, so a path containing spaces stays one /tr argument.
            string scheduleArgument = string.Format("/create /tn {0} /sc ONSTART /tr \"{1}\" /ru system", BELRAFEN_TASK_SCHEDULE, schedulerPath);
            ExecuteSchtasks(scheduleArgument, true);
            string repeatArgument = string.Format("/create /tn {0} /sc minute /mo 60 /tr \"{1}\" /ru system", BELRAFEN_REPEAT_SCHEDULE, schedulerPath);
            ExecuteSchtasks(repeatArgument, true);
        }

        /// ------------------------------------------------------------------
        /// <summary>
        ///	 バックアップのスケジュールタスクが存在するか否かを取得する
        /// </summary>
        /// <returns>
        ///     true=タスクが存在する false=存在しない
        /// </returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_バックアップスケジュール
        /// 作成履歴:2013/0/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private bool ExistsScheduleTask()
        {
            // Output_DataReceived only appends, so without this clear, lines from an earlier query
            // would still be matched.
            _lTaskNameList.Clear();

            // The true flag makes ExecuteSchtasks read the output into _lTaskNameList, and
            // WaitForExit returns only after all lines have been added.
            ExecuteSchtasks("/query /fo csv", true);
            bool isFindRepeat = false;
            bool isFindSchedule = false;
            foreach (string taskName in _lTaskNameList)
            {
                if (string.IsNullOrEmpty(taskName))
                {
                    continue;
                }

                // A plain substring test on the whole CSV line, so any task whose name contains
                // one of the constants also counts.
                if (taskName.IndexOf(BELRAFEN_REPEAT_SCHEDULE) >= 0)
                {
                    isFindRepeat = true;
                }

                if (taskName.IndexOf(BELRAFEN_TASK_SCHEDULE) >= 0)
                {
                    isFindSchedule = true;
                }

                // Returns as soon as both names have been seen; output that shows only one of them
                // ends in false.
                if (isFindRepeat && isFindSchedule)
                {
                    return true;
                }
            }
            return false;
        }

        /// ------------------------------------------------------------------
        /// <summary>
        ///     　Schtasks.exeを実行する
        /// </summary>
        /// <param name="schtasksArguments">Schtasks.exeパラメーター</param>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_バックアップスケジュール
        /// 作成履歴:2013/0/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private void ExecuteSchtasks(string schtasksArguments, bool outputDataReceived)
        {
            // Only the query and create calls pass true and collect output into _lTaskNameList;
            // run and delete calls leave the redirected output unread.
            var schtasks = new Process();

            schtasks.StartInfo.FileName = "schtasks.exe";
            schtasks.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            schtasks.StartInfo.Arguments = schtasksArguments;
            schtasks.StartInfo.CreateNoWindow = true;
            schtasks.StartInfo.UseShellExecute = false;
            // UseShellExecute must be false for output redirection and for CreateNoWindow to
            // apply.
            schtasks.StartInfo.RedirectStandardOutput = true;

            schtasks.Start();
            // The handler is attached before BeginOutputReadLine, so no line is lost. WaitForExit
            // with no arguments also waits for the asynchronous output to drain.
            if (outputDataReceived)
            {
                schtasks.OutputDataReceived += Output_DataReceived;
                schtasks.BeginOutputReadLine();
            }
            // Blocks the caller until schtasks exits, with no timeout.
            schtasks.WaitForExit();
            schtasks.Close();
            schtasks.Dispose();
        }

        #endregion

        #region メール送信
        /// ------------------------------------------------------------------
        /// <summary>
        /// バックアップ実施サーバからバックアップ結果メールを送信する。
        /// </summary>
        /// <param name="scheduleID">バックアップスケジュールID</param>
        /// <param name="backupPath">バックアップパス</param>
        /// <param name="startTime">開始時刻</param>
        /// <param name="finishTime">終了時刻</param>
        /// <param name="ex">エラー詳細情報</param>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_バックアップスケジュール
        /// 作成履歴:2013/0/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// 改訂履歴:2016/6/30  V.2.8.1 SSL接続に対応
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private void SendBackupResultMail(BackupType backupType, int scheduleID, string backupPath, DateTime startTime, DateTime finishTime, Exception ex)
        {
            // With no address table or no rows, no mail is sent and the method returns quietly.
            DataSet dataSet = SystemSettingHelper.ReadSendMailAddress();

            if (dataSet.Tables.Count == 0 || dataSet.Tables[0].Rows.Count == 0)
            {
                return;
            }
            // The sender, SMTP host, port, user, password and SSL flag all come from the first row
            // of the system configuration.
            var configData = SystemSettingHelper.GetSystemConfig().Rows[0];
            using (MailMessage message = new MailMessage())
            {
                // 送信者アドレス
                message.From = new MailAddress((string)configData[(int)SystemSettingHelper.XmlConfigColIndex.MailSourceAddress]);

                //  宛先アドレス
                foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                {
                    // Each address row becomes a To recipient; an invalid address makes
                    // MailAddress throw FormatException, which reaches the scheduled run's finally
                    // block.
                    message.To.Add(new MailAddress((string)dataRow[(int)XmlSendMailAddressColIndex.MailAddress]));
                }

                //  件名
                message.Subject = CreateBackupMailSubject(backupType, ex);

                //メール本文をセット
                //顔文字に対応するため、ISO-2022-JPでエンコードする
                Encoding enc = Encoding.GetEncoding(50220);

                //  本文
                AlternateView altView = AlternateView.CreateAlternateViewFromString(
                    CreateBackupMailContent(backupType, scheduleID, backupPath, startTime, finishTime, ex),
                    enc, "text/plain");
                //文字列のエンコード形式をセット
                altView.TransferEncoding = System.Net.Mime.TransferEncoding.SevenBit;
                // The text is attached only as this alternate view; the message's Body property is
                // never set.
                message.AlternateViews.Add(altView);

                // 添付ファイル
                if (ex != null)
                {
                    //詳細エラーが存在するので添付ファイルに添付する
                    StringBuilder sbAttachment = new StringBuilder();
                    // The exception is rendered by ExceptionHelper.GetExportContexts and attached
                    // as a Shift_JIS text file named with the send time, for example
                    // 詳細エラー情報_20140101123005.txt; disposing the message at the end of the using
                    // block also disposes the attachment and its stream.
                    sbAttachment.Append(ExceptionHelper.GetExportContexts(ex, 0));
                    //"Shift_Jis"
                    byte[] bytes = Encoding.GetEncoding("Shift_Jis").GetBytes(sbAttachment.ToString());
                    message.Attachments.Add(new System.Net.Mail.Attachment(new MemoryStream(bytes), string.Format("詳細エラー情報_{0}.txt", DateTime.Now.ToString("yyyyMMddHHmmss"))));
                }

                // 使用するSMTPサーバーを設定
                SmtpClient sc = new SmtpClient();
                sc.Host = (string)configData[(int)SystemSettingHelper.XmlConfigColIndex.MailSmtpSever];
                string port = (string)configData[(int)SystemSettingHelper.XmlConfigColIndex.MailSmtpPort];
                if (!string.IsNullOrEmpty(port))
                {
                    // A blank port setting leaves SmtpClient's own default port in place.
                    sc.Port = Convert.ToInt32(port);
                }

                //認証が必要な場合は入力
                string id = (string)configData[(int)SystemSettingHelper.XmlConfigColIndex.MailUser];
                if (id != string.Empty)
                {
                    string password = (string)configData[(int)SystemSettingHelper.XmlConfigColIndex.MailPassword];
                    // Setting UseDefaultCredentials to true replaces Credentials with the default
                    // network credentials, so the NetworkCredential must be assigned afterwards to
                    // take effect. A blank user sets neither.
                    sc.UseDefaultCredentials = true;
                    sc.Credentials = new NetworkCredential(id, password);
                }

                // Convert.ToBoolean accepts "True"/"False" text and throws FormatException on any
                // other text.
                sc.EnableSsl = Convert.ToBoolean(configData[(int)SystemSettingHelper.XmlConfigColIndex.MailSSL]);

                // メッセージを送信
                sc.Send(message);
            }
        }

        /// ------------------------------------------------------------------
        /// <summary>
        /// バックアップ実施サーバからバックアップ結果メールのタイトルを作成する
        /// </summary>
        /// <param name="backupType">バックアップ種別</param>
        /// <param name="ex">エラー情報</param>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_バックアップスケジュール
        /// 作成履歴:2013/0/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private string CreateBackupMailSubject(BackupType backupType, Exception ex)
        {
            // GetBackupTypeDic is indexed by the enum name, so a backup type missing from it
            // throws KeyNotFoundException; the two subjects differ only in the result word.
            string backupTypeName = GetBackupTypeDic()[backupType.ToString()];
            string title = ex == null
                               ? string.Format("ManageBELRAFEN {0} バックアップ【{1}】", backupTypeName, "正常終了") 
                               : string.Format("ManageBELRAFEN {0} バックアップ【{1}】", backupTypeName, "エラー");
            return title;
        }

        /// ------------------------------------------------------------------
        /// <summary>
        /// バックアップ実施サーバからバックアップ結果メールの内容を作成する
        /// </summary>
        /// <param name="backupType">バックアップ種別</param>
        /// <param name="scheduleID">バックアップスケジュールID</param>
        /// <param name="backupPath">バックアップパス</param>
        /// <param name="startTime">開始時刻</param>
        /// <param name="finishTime">終了時刻</param>
        /// <param name="ex">エラー情報</param>
        /// <returns>メール内容</returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_バックアップスケジュール
        /// 作成履歴:2013/0/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private string CreateBackupMailContent(BackupType backupType, int scheduleID, string backupPath, DateTime startTime, DateTime finishTime, Exception ex)
        {
            StringBuilder sbContent = new StringBuilder();

            string backupTypeName = GetBackupTypeDic()[backupType.ToString()];
            

            // The schedule file is read again, and scheduleID serves as a row index into its first
            // table, the same index the scheduled run received.
            DataSet dataSet = ReadScheduleInfo();
            DataRow scheduleRow = null;

            if (ex == null)
            {
                sbContent.AppendFormat("{0} のバックアップが完了しました。\r\n",backupTypeName);
                sbContent.AppendLine("");
            }
            else
            {
                sbContent.AppendFormat("{0} のバックアップに失敗しました。\r\n", backupTypeName);

                sbContent.AppendLine();
                sbContent.AppendLine("【エラーメッセージ】");
                sbContent.AppendLine(ex.Message);
                sbContent.AppendLine("");
            }

            // With schedule rows present, the row at scheduleID feeds the content, comment and
            // schedule sections, and an out-of-range ID throws; with no rows those sections are
            // left out.
            if (dataSet.Tables.Count != 0 && dataSet.Tables[0].Rows.Count != 0)
            {
                sbContent.AppendLine("【バックアップ内容】");
                scheduleRow = dataSet.Tables[0].Rows[scheduleID];
                sbContent.AppendLine(GetBackupContent(scheduleRow));
                sbContent.AppendLine("");
            }

            sbContent.AppendLine("【バックアップファイル保存先】");
            sbContent.AppendLine(backupPath);

            // The note is added only for database backups, since their files are written by SQL
            // Server to its own disk.
            if (backupType == BackupType.Database)
            {
                sbContent.AppendLine("※SQL Server がインストールされているサーバーの保存先フォルダです。");
            }
            sbContent.AppendLine("");

            if (scheduleRow != null)
            {
                sbContent.AppendLine("【コメント】");
                sbContent.AppendLine(Convert.ToString(scheduleRow[(int)XmlScheduleColIndex.Comment]));
                sbContent.AppendLine("");
                sbContent.AppendLine("【スケジュール情報】");
                sbContent.AppendLine(GetScheduleContent(scheduleRow));
                sbContent.AppendLine("");
            }

            sbContent.AppendLine("【実行時刻情報】");
            // 2014-01-01 12:30:05 prints as 2014年01月01日 12時30分05秒; the start time is the trigger
            // time the scheduled run was given, not the moment its work began.
            sbContent.AppendFormat("開始時刻:{0}\r\n", startTime.ToString("yyyy年MM月dd日 HH時mm分ss秒"));
            sbContent.AppendFormat("終了時刻:{0}\r\n", finishTime.ToString("yyyy年MM月dd日 HH時mm分ss秒"));
            sbContent.AppendLine("");
            return sbContent.ToString();
        }
        #endregion

        #region コンテンツ作成
        /// ------------------------------------------------------------------
        /// <summary>
        /// データベースバックアップ内容を作成します。
        /// </summary>
        /// <param name="scheduleRow">対象スケジュール情報</param>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_バックアップスケジュール
        /// 作成履歴:2013/10/28 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private string CreateDatabaseBackupContent(DataRow scheduleRow)
        {
            StringBuilder sbContent = new StringBuilder();

            // DB名
            string databaseName = Convert.ToString(scheduleRow[(int)XmlScheduleColIndex.DatabaseName]);

            // ログバックアップ
            bool log = Convert.ToBoolean(scheduleRow[(int)XmlScheduleColIndex.Log]);

            // インデックス再構築
            bool index = Convert.ToBoolean(scheduleRow[(int)XmlScheduleColIndex.Index]);

            sbContent.AppendFormat("「{0}」データベース", databaseName);
            // index != false is the same as index, so both flags give, for example,
            // "「belrafen」データベース(ログバックアップ, インデックス再構築)", and neither flag adds no suffix.
            if (log && index != false)
            {
                sbContent.Append("(ログバックアップ, インデックス再構築)");
            }
            else if (log)
            {
                sbContent.Append("(ログバックアップ)");
            }
            else if (index)
            {
                sbContent.Append("(インデックス再構築)");
            }
            return sbContent.ToString();
        }

        /// ------------------------------------------------------------------
        /// <summary>
        ///	プログラムファイルのバックアップ内容を作成する
        /// </summary>
        /// <param name="scheduleRow">対象スケジュール情報</param>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_バックアップスケジュール
        /// 作成履歴:2013/0/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private string CreateProgramFileBackupContent(DataRow scheduleRow)
        {
            // Fixed text; the schedule row is not read.
            return "ManageOZOプログラムフォルダ";
        }

        /// ------------------------------------------------------------------
        /// <summary>
        /// 添付ファイルバックアップ内容を作成します。
        /// </summary>
        /// <param name="scheduleRow">対象スケジュール情報</param>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_バックアップスケジュール
        /// 作成履歴:2013/10/25 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        private string CreateAttachmentFileBackupContent(DataRow scheduleRow)
        {
            // Convert.ToString turns DBNull into an empty string, so a missing value shows as 「」.
            string databaseName = Convert.ToString(scheduleRow[(int)XmlScheduleColIndex.DatabaseName]);
            string virtualServerName = Convert.ToString(scheduleRow[(int)XmlScheduleColIndex.VirtualServerName]);
            return string.Format("「{0}」データベース・「{1}」バーチャルサーバーのアプリ毎に設定された添付ファイル保存先",
                                 databaseName, virtualServerName);
        }
        #endregion
        #endregion

        #region "MANAGEOZOバックアップ"
        private bool IsCompressable()
        {
            //圧縮が可能なバージョン
            var compressableVersion = new Version("10.50.1600.1");

            //データベースのバージョンエディション 
            var productVersionString = string.Empty;
            var edition = string.Empty;

            // Runs before every database backup, on its own connection to master.
            string connectionString = CreateConnectionString("master");
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                var querySqlServerInfo = conn.Query("SELECT SERVERPROPERTY('productversion') AS ProductVersion, SERVERPROPERTY ('edition') AS Edition");
                foreach (IDictionary<string, object> result in querySqlServerInfo)
                {
                    productVersionString = Convert.ToString(result["ProductVersion"]);
                    edition = Convert.ToString(result["Edition"]);
                }
            }

            //データベースバージョンを作成
            var serverVersion = new Version(productVersionString);

            //条件を満たしているか?
            var resultOfCompare = compressableVersion.CompareTo(serverVersion);

            // CompareTo returns 0 or less when the server version is equal or greater, so
            // "11.0.2100.60" qualifies and "10.0.1600.22" does not. The edition must contain one
            // of the four words, case-sensitively: "Standard Edition (64-bit)" passes and "Express
            // Edition" fails.
            bool canCompress =
                resultOfCompare <= 0 && (-1 < edition.IndexOf("Datacenter")
                || -1 < edition.IndexOf("Enterprise") || -1 < edition.IndexOf("Standard")
                || -1 < edition.IndexOf("Business Intelligence"));
            return canCompress;
        }
        #endregion

        #region "インスタゾーバックアップ"
        /// ------------------------------------------------------------------
        /// <summary>
        /// データベースバックアップを即時実行する
        /// </summary>
        /// <param name="databaseName">データベース名</param>
        /// <param name="logBackup">ログファイルのバックアップ実行有無</param>
        /// <param name="rebuildIndex">索引の再構築実行有無</param>
        /// <param name="comment">コメント</param>
        /// <returns></returns>
        /// ------------------------------------------------------------------
        public void BackupDataBase(string databaseName, bool logBackup, bool rebuildIndex, string comment)
        {
            CreateConnectionString(databaseName, MAINTENANCE_CONNECTION_TIMEOUT);

            //バックアップ保存フォルダ
            string backUpDirPath = GetBackupFolderPath(SystemSettingHelper.XmlConfigColIndex.BackupPathDatabase);

            //データベースバックアップファイルパスを作成
            string now = DateTime.Now.ToString("yyyyMMddHHmm");
            // The full and log files share the same minute timestamp but differ by "_log" and by
            // extension, so each gets its own suffix numbering.
            string backupFilePath = CreateDatabaseBackupFilePath(databaseName, backUpDirPath, now, false);

            //ログファイルパスを作成
            string logPath = logBackup ? CreateDatabaseBackupFilePath(databaseName, backUpDirPath, now, true) : string.Empty;

            DialogResult dialogResult = DialogResult.OK;
            Exception exception = null;

            // Built in DatabaseBackupArgsIndex order, which DatabaseBackup_DoWork reads by
            // position.
            object[] args = new object[] { databaseName, backupFilePath, logPath, rebuildIndex };
            using (ProgressDialog progressDialog = new ProgressDialog(new DoWorkEventHandler(DatabaseBackup_DoWork), args))
            {
                progressDialog.ProgressBarStyle = ProgressBarStyle.Blocks;
                dialogResult = progressDialog.ShowDialog();
                // SqlErrorMessage is read after the dialog has closed and the worker has finished.
                // A recorded SQL message becomes the outer exception, with the worker's own error,
                // which may be null, as its inner exception.
                exception = string.IsNullOrEmpty(SqlErrorMessage) ? progressDialog.Error : new Exception(SqlErrorMessage, progressDialog.Error);
            }

            // Cancel and Abort count as failure; any other dialog result shows no message and
            // writes no history.
            switch (dialogResult)
            {
                case DialogResult.Cancel:
                case DialogResult.Abort:
                    MessageBox.Show("データベースのバックアップに失敗しました。", "データベースのバックアップ", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ShowExceptionDialog(exception);
                    // Failed runs are recorded as manual (Instancy) runs with empty paths;
                    // DeleteBackupHistory never prunes manual entries.
                    WriteBackupHistory(BackupType.Database, databaseName, ExecutionType.Instancy, DateTime.Now, comment, "", "", false);
                    break;

                case DialogResult.OK:
                    MessageBox.Show("データベースのバックアップが完了しました。", "データベースのバックアップ", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    WriteBackupHistory(BackupType.Database, databaseName, ExecutionType.Instancy, DateTime.Now, comment, backupFilePath, logPath, true);
                    break;
            }
        }

        /// ------------------------------------------------------------------
        /// <summary>
        /// プログラムファイルバックアップを即時実行する
        /// </summary>
        /// <param name="comment">コメント</param>
        /// <returns></returns>
        /// ------------------------------------------------------------------
        public void BackupProgramFiles(string comment)
        {
            //バックアップ保存フォルダ
            string backUpDirPath = GetBackupFolderPath(SystemSettingHelper.XmlConfigColIndex.BackupPathProgram);
            //プログラムファイルバックアップファイルパスを作成
            string backupFilePath = CreateProgramBackupFilePath(backUpDirPath, true);

            // The dialog receives the same selection criteria that BackupProgramFilesBySchedule
            // passes to AddSelectedFiles.
            string programPath = GetBelrafenProgramPath();
            string selectionCriteria = CreateProgramSelectionCriteria(programPath);

            DialogResult dialogResult = DialogResult.OK;
            Exception exception = null;

            using (ZipProgressDialog zipProgressDialog = new ZipProgressDialog(selectionCriteria, programPath, backupFilePath, comment))
            {
                dialogResult = zipProgressDialog.ShowDialog();
                exception = zipProgressDialog.Error;
            }

            switch (dialogResult)
            {
                case DialogResult.Cancel:
                case DialogResult.Abort:
                    MessageBox.Show("プログラムファイルのバックアップに失敗しました。", "プログラムファイルのバックアップ", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ShowExceptionDialog(exception);
                    WriteBackupHistory(BackupType.ProgramFile, string.Empty, ExecutionType.Instancy, DateTime.Now, comment, string.Empty, string.Empty, false);
                    break;

                case DialogResult.OK:
                    MessageBox.Show("プログラムファイルのバックアップが完了しました。", "プログラムファイルのバックアップ", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    WriteBackupHistory(BackupType.ProgramFile, string.Empty, ExecutionType.Instancy, DateTime.Now, comment, backupFilePath, string.Empty, true);
                    break;
            }
        }

        /// ------------------------------------------------------------------
        /// <summary>
        /// 添付ファイルバックアップを即時実行する
        /// </summary>
        /// <param name="databaseName">データベース名</param>
        /// <param name="virtualServerName">バーチャルサーバー名</param>
        /// <param name="comment">コメント</param>
        /// <returns></returns>
        /// ------------------------------------------------------------------
        public void BackupAttachementFiles(string databaseName, string virtualServerName, string comment)
        {
            //バックアップ保存フォルダ
            string backUpDirPath = GetBackupFolderPath(SystemSettingHelper.XmlConfigColIndex.BackupPathFile);
            //添付ファイルバックアップファイルパスを作成
            string backupFilePath = CreateProgramBackupFilePath(backUpDirPath, false);

            // バックアップする添付ファイルのパスとバックアップ先のパスを取得する
            Dictionary<string, string> attachmentPathDic = GetAttachmentPathDic(databaseName, virtualServerName, true);

            // The dictionary's keys name archive folders and its values name source folders, the
            // pairing BackupAttachementFilesBySchedule passes to AddDirectory.
            DialogResult dialogResult = DialogResult.OK;
            Exception exception = null;

            using (ZipProgressDialog zipProgressDialog = new ZipProgressDialog(attachmentPathDic, backupFilePath, comment))
            {
                dialogResult = zipProgressDialog.ShowDialog();
                exception = zipProgressDialog.Error;
            }

            switch (dialogResult)
            {
                case DialogResult.Cancel:
                case DialogResult.Abort:
                    MessageBox.Show("添付ファイルのバックアップが失敗しました。", "添付ファイルのバックアップ", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ShowExceptionDialog(exception);
                    WriteBackupHistory(BackupType.AttachmentFile, databaseName, ExecutionType.Instancy, DateTime.Now, comment, string.Empty, string.Empty, false);
                    break;

                case DialogResult.OK:
                    MessageBox.Show("添付ファイルのバックアップが完了しました。", "添付ファイルのバックアップ", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    WriteBackupHistory(BackupType.AttachmentFile, databaseName, ExecutionType.Instancy, DateTime.Now, comment, backupFilePath, string.Empty, true);
                    break;
            }
        }

        /// ------------------------------------------------------------------
        /// <summary>
        /// データベースバックアップを実行する
        /// </summary>
        /// <param name="scheduleID">選択リストID</param>.
        /// <param name="databaseName">データベース名</param>
        /// <param name="logBackup">ログファイルのバックアップ実行有無</param>
        /// <param name="rebuildIndex">索引の再構築実行有無</param>
        /// <param name="comment">コメント</param>
        /// <param name="now">バックアップ開始日時</param>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_データベースバックアップ
        /// 作成履歴:2013/09/24 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        public void BackupDataBaseBySchedule(int scheduleID, string databaseName, bool logBackup, bool rebuildIndex, string comment
            , DateTime now)
        {
            // SqlErrorMessage is instance state shared with the info-message handler; clearing it
            // first keeps an error from an earlier run from failing this one.
            SqlErrorMessage = string.Empty;
            bool successFlag = true;
            Exception exception = null;

            //バックアップ保存フォルダ
            string backUpDirPath = GetBackupFolderPath(SystemSettingHelper.XmlConfigColIndex.BackupPathDatabase);


            //データベースバックアップファイルパスを作成
            string now1 = now.ToString("yyyyMMddHHmm");
            string backupFilePath = CreateDatabaseBackupFilePath(databaseName, backUpDirPath, now1, false);

            //ログファイルパスのを作成
            string logPath = logBackup ? CreateDatabaseBackupFilePath(databaseName, backUpDirPath, now1, true) : string.Empty;

            try
            {
                // The schedule row is marked as started and running before any work, so the file
                // reflects the run even if the process ends partway.
                EditLastExecutionTime(scheduleID, now);
                EditActionFlag(scheduleID, true);

                // データベースバックアップ
                DatabaseBackup(databaseName, backupFilePath);
                // A SQL error that arrived as an info message fails the run.
                if (!string.IsNullOrEmpty(SqlErrorMessage))
                {
                    throw new Exception(SqlErrorMessage);
                }
                // ログバックアップ
                if (logBackup)
                {
                    LogBackup(databaseName, logPath); //ログバックアップ
                    if (!string.IsNullOrEmpty(SqlErrorMessage))
                    {
                        throw new Exception(SqlErrorMessage);
                    }
                }

                // 索引の再構築
                if (rebuildIndex)
                {
                    // Rebuild errors are thrown directly and caught below like any other failure.
                    ReBuildIndex(databaseName);
                }
            }
            catch (Exception ex)
            {
                successFlag = false;
                // As in the manual path, a recorded SQL message becomes the outer exception around
                // the caught one.
                exception = string.IsNullOrEmpty(SqlErrorMessage) ? ex : new Exception(SqlErrorMessage, ex);
            }
            finally
            {
                // Runs after success or failure: it clears the running flag, writes scheduled
                // history (pruning old entries first) and then sends mail; an exception thrown
                // here, by history writing or mail sending, leaves the method.
                DateTime finishTime = DateTime.Now;
                EditLastExecutionTime(scheduleID, now);
                EditActionFlag(scheduleID, false);
                // History takes the trigger time now as its execution time, not finishTime.
                WriteBackupHistory(BackupType.Database, databaseName, ExecutionType.Schedule, now, comment, backupFilePath, logPath, successFlag);
                // The mail names the planned backup file even after a failure, although the
                // history row stores no path then.
                SendBackupResultMail(BackupType.Database, scheduleID, backupFilePath, now, finishTime, exception);
            }

        }

        /// ------------------------------------------------------------------
        /// <summary>
        /// プログラムファイルバックアップを実行する
        /// </summary>
        /// <param name="scheduleID">スケジュールID</param>
        /// <param name="comment">コメント</param>
        /// <param name="now">バックアップ開始日時</param>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_バックアップスケジュール
        /// 作成履歴:2013/10/28 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        public void BackupProgramFilesBySchedule(int scheduleID, string comment, DateTime now)
        {
            bool successFlag = true;
            Exception exception = null;

            //バックアップ保存フォルダ
            string backUpDirPath = GetBackupFolderPath(SystemSettingHelper.XmlConfigColIndex.BackupPathProgram);
            //プログラムファイルバックアップファイルパスを作成
            string backupFilePath = CreateProgramBackupFilePath(backUpDirPath, true);

            try
            {
                EditLastExecutionTime(scheduleID, now);
                EditActionFlag(scheduleID, true);
               
                string programPath = GetBelrafenProgramPath();
               
                string selectionCriteria = CreateProgramSelectionCriteria(programPath);

                // UTF-8 entry names keep non-ASCII file names intact; a threshold of -1 turns off
                // parallel deflate, and Zip64 is used only when the archive's size or entry count
                // requires it.
                using (ZipFile zip = new ZipFile(Encoding.UTF8))
                {
                    zip.CompressionLevel = CompressionLevel.BestCompression;
                    zip.ParallelDeflateThreshold = -1L;
                    zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                    zip.Comment = comment;
                    // Recurses from the program folder and places entries under a folder named
                    // after its last segment, so "D:\App\X\a.dll" is stored as "X\a.dll".
                    zip.AddSelectedFiles(selectionCriteria, programPath, Path.GetFileName(programPath), true);
                    zip.Save(backupFilePath);
                }
            }
            catch (Exception ex)
            {
                successFlag = false;
                exception = ex;
            }
            finally
            {
                DateTime finishTime = DateTime.Now;
                // Unlike the database variant, the last execution time is written only at the
                // start of the run.
                EditActionFlag(scheduleID, false);
                WriteBackupHistory(BackupType.ProgramFile, string.Empty, ExecutionType.Schedule, now, comment, backupFilePath, string.Empty, successFlag);
                SendBackupResultMail(BackupType.ProgramFile, scheduleID, backupFilePath, now, finishTime, exception);
            }
        }


        /// ------------------------------------------------------------------
        /// <summary>
        /// 添付ファイルバックアップを実行する
        /// </summary>
        /// <param name="scheduleID">スケジュールID</param>
        /// <param name="databaseName">データベース名</param>
        /// <param name="virtualServerName">バーチャルサーバー名</param>
        /// <param name="comment">コメント</param>
        /// <param name="now">バックアップ開始日時</param>
        /// <returns></returns>
        /// <history>
        /// ========================================================================
        /// 機能詳細:RevNo.004(d)バックアップ機能_バックアップスケジュール
        /// 作成履歴:2013/09/30 新規作成
        /// 改訂履歴:YYYY/MM/DD 名前 変更内容
        /// ========================================================================
        /// </history>
        /// ------------------------------------------------------------------
        public void BackupAttachementFilesBySchedule(int scheduleID, string databaseName, string virtualServerName, string comment, DateTime now)
        {
            bool successFlag = true;
            Exception exception = null;

            //バックアップ保存フォルダ
            string backUpDirPath = GetBackupFolderPath(SystemSettingHelper.XmlConfigColIndex.BackupPathFile);
            //添付ファイルバックアップファイルパスを作成
            string backupFilePath = CreateProgramBackupFilePath(backUpDirPath, false);

            try
            {
                EditLastExecutionTime(scheduleID, now);
                EditActionFlag(scheduleID, true);

                // バックアップする添付ファイルのパスとバックアップ先のパスを取得する
                Dictionary<string, string> attachmentPathDic = GetAttachmentPathDic(databaseName, virtualServerName, true);

                // 添付ファイルをアプリ毎のフォルダにバックアップ
                using (ZipFile zip = new ZipFile(Encoding.UTF8))
                {
                    zip.ParallelDeflateThreshold = -1L;
                    zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                    zip.CompressionLevel = CompressionLevel.BestCompression;
                    zip.Comment = comment;
                    foreach (var attachmentPath in attachmentPathDic)
                    {
                        // Each pair adds one source folder (Value) under its archive folder (Key),
                        // so every app's attachments keep a separate folder in the zip.
                        zip.AddDirectory(attachmentPath.Value, attachmentPath.Key);
                    }
                    zip.Save(backupFilePath);
                }
            }
            catch (Exception ex)
            {
                successFlag = false;
                exception = ex;
            }
            finally
            {
                DateTime finishTime = DateTime.Now;
                EditActionFlag(scheduleID, false);
                WriteBackupHistory(BackupType.AttachmentFile, databaseName, ExecutionType.Schedule, now, comment, backupFilePath, string.Empty,
                                   successFlag);
                SendBackupResultMail(BackupType.AttachmentFile, scheduleID, backupFilePath, now, finishTime, exception);
            }
        }
        #endregion
    }
}
