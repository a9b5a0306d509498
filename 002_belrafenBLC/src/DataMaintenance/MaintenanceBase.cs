/*
 * Provides shared helpers for database and file backup maintenance on a SQL Server host.
 * Connection strings, ColdFusion version, install and backup paths all come from the cached
 * SystemSettingHelper instance. Backup history and schedule XML files are located under an xml
 * folder beside the executable and read or rewritten whole through XmlHelper. Database-side work
 * goes over master: files are checked with xp_fileexist and deleted by registering a temporary
 * dump device and dropping it with its file. ColdFusion services are stopped or started in a fixed
 * four-service order on a BackgroundWorker hosted by a modal ProgressDialog.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using belrafen.Utilities.Xml;
using belrafen.Windows.forms;
using System.Windows.Forms;
using System.IO;
using System.ServiceProcess;
using belrafen.Utilities.Database;
using System.Threading;
using Dapper;

namespace belrafen.BLC.DataMaintenance
{
/// <summary>
/// Base for maintenance classes; its lazily built dictionaries and progress fields are per
/// instance, so each derived object keeps its own caches and its own last SQL error and percentage.
/// </summary>
public class MaintenanceBase
{
    /// <summary> 接続文字列用設定ファイル </summary>
    public const string CONFIG_FILE_NAME = "belrafenServerConfig.xml";
    /// <summary> バックアップ履歴ファイル名 </summary>
    public const string BACKUP_HISOTRY_FILE_NAME = "belrafenBackupHistory.xml";
    /// <summary> バックアップスケジュールファイル名 </summary>
    public const string BACKUP_SCHEDULE_FILE_NAME = "belrafenBackupSchedule.xml";

    /// <summary> バックアップスケジュールのテーブル名 </summary>
    public const string BACKUP_SCHEDULE_TABLE_NAME = "schedule";
    /// <summary> バックアップ履歴のテーブル名 </summary>
    public const string BACKUP_HISOTRY_TABLE_NAME = "history";

    /// <summary> バックアップ履歴ファイルのテーブルインデックス </summary>
    public enum XmlDocumentIndex
    {
        /// <summary> 実施履歴 </summary>
        HistroyData = 0
    }

    /// <summary> メンテナンス作業用の接続タイムアウト時間 </summary>
    protected const int MAINTENANCE_CONNECTION_TIMEOUT = 60 * 15;

    #region プロパティ

    /// <summary> システム設定 解析クラス </summary>
    private SystemSettingHelper _SystemSettingHelper = null;

    /// <summary> システム設定 解析クラス </summary>
    protected SystemSettingHelper SystemSettingHelper
    {
        // Fetches the SystemSettingHelper instance on first use and keeps the reference, so later
        // calls reuse the same object.
        get
        {
            if (null == _SystemSettingHelper)
            {
                _SystemSettingHelper = SystemSettingHelper.GetInstance;
            }
            return _SystemSettingHelper;
        }
    }
    /// <summary> プログレス値 </summary>
    protected int ProgressPercentage { get; set; }

    /// <summary> SQLエラー発生時のメッセージ </summary>
    protected string SqlErrorMessage { get; set; }

    /// <summary> メンテナンスに使用する XMLファイルのパス辞書 </summary>
    private Dictionary<MaintenanceFileType, string> XmlFilePathDic { get; set; }

    /// <summary> バックアップの種類辞書 </summary>
    private Dictionary<string, string> BackupTypeDic { get; set; }

    #endregion プロパティ

    #region イベント処理

    /// <summary>
    /// SQLサーバのメッセージ通知の処理
    /// </summary>
    protected void SqlConnection_Massage(object sender, SqlInfoMessageEventArgs e)
    {
        // The sender is cast to SqlConnection, so this handler must only be attached to a
        // SqlConnection's InfoMessage event.
        SqlConnection sender_con = (SqlConnection)sender;

        foreach (SqlError sqlerr in e.Errors)
        {
            // Severity above 10 is an error rather than an informational message; the last such
            // error in the batch is kept in SqlErrorMessage for the caller to inspect after the
            // command.
            if (sqlerr.Class > 10)
            {
                //ユーザ定義エラーは除外
                sender_con.FireInfoMessageEventOnUserErrors = false;
                SqlErrorMessage = sqlerr.Message;
            }
        }

        // Every info message, including plain progress lines, is also passed on so that
        // ProgressPercentage can follow messages such as "30 パーセント処理されました。".
        GetSqlPercentage(e.Message);


    }

    #endregion

    #region コールドフュージョンサービス起動停止処理

    /// <summary>
    /// サービスを停止します。
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void StopColdFusionServices_DoWork(object sender, DoWorkEventArgs e)
    {
        // Runs on the BackgroundWorker thread started by StopColdFusionServices, so it must not
        // touch UI controls directly; it only reports progress.
        string serviceName = string.Empty;
        int cfVer = this.SystemSettingHelper.GetColdFusionVersion();
        if (cfVer == 0)
        {
            //使っていない環境は停止しない
            return;
        }


        //停止させるまで時間を空ける（運用中のバックアップは都合が悪い）
        System.Threading.Thread.Sleep(1000);

        // ReportProgress with a user state is used to pass the status text; the percentages step
        // 10, 25, 50, 75, 100 as each of the four services is handled.
        BackgroundWorker bw = (BackgroundWorker)sender;

        //Coldfusionのサービスを停止
        bw.ReportProgress(10, @"ColdFusionのサービスを停止します。");

        // Service names are built from the configured version, e.g. version 11 gives "ColdFusion
        // 11 Application Server"; a name that does not match an installed service makes
        // StopService throw.
        serviceName = string.Format("ColdFusion {0} Application Server", cfVer);
        bw.ReportProgress(25, string.Format(@"{0} サービスを停止しています。", serviceName));
        StopService(serviceName);

        serviceName = string.Format("ColdFusion {0} .NET Service", cfVer);
        bw.ReportProgress(50, string.Format(@"{0} サービスを停止しています。", serviceName));
        StopService(serviceName);

        serviceName = string.Format("ColdFusion {0} ODBC Agent", cfVer);
        bw.ReportProgress(75, string.Format(@"{0} サービスを停止しています。", serviceName));
        StopService(serviceName);

        serviceName = string.Format("ColdFusion {0} ODBC Server", cfVer);
        bw.ReportProgress(100, string.Format(@"{0} サービスを停止しています。", serviceName));
        StopService(serviceName);
    }

    /// <summary>
    /// サービスを起動します。
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void StartColdFusionServices_DoWork(object sender, DoWorkEventArgs e)
    {
        // Mirror of the stop routine, run on the worker thread of StartColdFusionServices and
        // using the same four service names in the same order.
        string serviceName = string.Empty;
        int cfVer = this.SystemSettingHelper.GetColdFusionVersion();
        if (cfVer == 0)
        {
            //使用していない場合は起動しない
            return;
        }

        BackgroundWorker bw = (BackgroundWorker)sender;

        //coldfsionのサービスを起動
        bw.ReportProgress(10, @"ColdFusionのサービスを起動します。");

        // Each StartService call blocks until the service reports Running, so the next service is
        // only started after the previous one is up.
        serviceName = string.Format("ColdFusion {0} Application Server", cfVer);
        bw.ReportProgress(25, string.Format(@"{0} サービスを起動しています。", serviceName));
        StartService(serviceName);

        serviceName = string.Format("ColdFusion {0} .NET Service", cfVer);
        bw.ReportProgress(50, string.Format(@"{0} サービスを起動しています。", serviceName));
        StartService(serviceName);

        serviceName = string.Format("ColdFusion {0} ODBC Agent", cfVer);
        bw.ReportProgress(75, string.Format(@"{0} サービスを起動しています。", serviceName));
        StartService(serviceName);

        serviceName = string.Format("ColdFusion {0} ODBC Server", cfVer);
        bw.ReportProgress(100, string.Format(@"{0} サービスを起動しています。", serviceName));
        StartService(serviceName);
    }

    #endregion

    #region 設定ファイル・システム設定


    /// <summary>
    /// システム設定がレジストリに登録されているか判定する
    /// </summary>
    /// <returns></returns>
    public bool IsSystemConfigured()
    {
        return this.SystemSettingHelper.IsSystemConfigured();
    }

    /// <summary>
    /// 指定したファイルタイプのXMLファイルまでのフルパスを返す
    /// </summary>
    /// <param name="filetype"></param>
    /// <returns></returns>
    public string GetXmlFilePath(MaintenanceFileType filetype)
    {
        // The path dictionary is built once per instance on first call; only BackupHistory and
        // BackupSchedule are registered, so any other MaintenanceFileType value throws
        // KeyNotFoundException.
        if (XmlFilePathDic == null)
        {
            //XML読み込みファイルパス辞書
            XmlFilePathDic = new Dictionary<MaintenanceFileType, string>();

            //belrafenVBLServer.exeのパス（ネットワーク上使用時に困る）
            string executeFilePath = Path.GetDirectoryName(Application.ExecutablePath);


            //バックアップ履歴ファイル
            XmlFilePathDic[MaintenanceFileType.BackupHistory] = Path.Combine(executeFilePath, string.Format(@"xml\{0}", BACKUP_HISOTRY_FILE_NAME));
            //バックアップスケジュールファイル
            XmlFilePathDic[MaintenanceFileType.BackupSchedule] = Path.Combine(executeFilePath, string.Format(@"xml\{0}", BACKUP_SCHEDULE_FILE_NAME));
        }

        // Result is "<exe folder>\xml\belrafenBackupHistory.xml" or the schedule file equivalent;
        // the xml folder is not created here.
        return XmlFilePathDic[filetype];
    }

    /// <summary>
    /// 接続文字列を作成する
    /// </summary>
    /// <param name="dataBaseName"></param>
    /// <returns></returns>
    public string CreateConnectionString(string dataBaseName)
    {
        //デフォルトのタイムアウトは１５秒
        return CreateConnectionString(dataBaseName, 15);
    }

    /// <summary>
    /// 接続文字列を作成する
    /// </summary>
    /// <param name="dataBaseName"></param>
    /// <returns></returns>
    public string CreateConnectionString(string dataBaseName, int timeOut)
    {
        // Timeout is in seconds and is forwarded unchanged; maintenance callers pass
        // MAINTENANCE_CONNECTION_TIMEOUT, which is 900 seconds.
        return this.SystemSettingHelper.CreateConnectionString(dataBaseName, timeOut);
    }

    #endregion 設定ファイル・システム設定

    #region バックアップ関連

    /// <summary>
    /// バックアップ履歴ファイルを取得する
    /// </summary>
    /// <returns></returns>
    public DataSet ReadBackupHistory()
    {
        // Only FileNotFoundException is caught here, unlike ReadXmlData which turns any failure
        // into an empty DataSet.
        try
        {
            string xmlFilePath = GetXmlFilePath(MaintenanceFileType.BackupHistory);

            DataSet dsXml = XmlHelper.Read(xmlFilePath);

            // A file that exists but yields no tables is treated the same as a missing file.
            if (dsXml.Tables.Count == 0)
            {
                dsXml = CreateEmptyBackupHistory();
            }

            return dsXml;
        }
        catch (FileNotFoundException)
        {
            // Only a missing file gives the empty history. A file that cannot be read throws, so
            // that writing the history back never replaces it with an empty one.
            return CreateEmptyBackupHistory();
        }
    }

    /// <summary>
    /// バックアップファイルを削除する
    /// </summary>
    /// <param name="backupFilePath"></param>
    /// <returns></returns>
    public bool DeleteDatabaseBackupFile(string backupFilePath)
    {
        // Connects to master with the 900-second maintenance timeout; CreateBackupDevice and
        // DropBackupDevice reuse it as their command timeout.
        string connStr = CreateConnectionString(@"master", MAINTENANCE_CONNECTION_TIMEOUT);
        // The device name carries the current time to the second (yyyyMMddHHmmss), so two calls
        // within the same second would register the same name and the second sp_addumpdevice would
        // fail into the catch below.
        string devName = string.Format("del_file_{0}", DateTime.Now.ToString("yyyyMMddHHmmss"));

        try
        {
            // データベースへ接続
            using (SqlConnection sqlConnection = new SqlConnection(connStr))
            {
                // Registering the file as a disk dump device and then dropping it with delfile
                // makes SQL Server delete the physical file, so the deletion happens on the server
                // machine with the server's account and paths.
                sqlConnection.Open();

                // バックアップデバイスの作成
                CreateBackupDevice(sqlConnection, backupFilePath, devName);

                // バックアップデバイスの削除
                DropBackupDevice(sqlConnection, devName);
            }

            // True only after both stored procedures succeed; any failure shows the exception
            // dialog and returns false instead of throwing.
            return true;
        }
        catch (Exception ex)
        {
            using (ExceptionDialog exDialog = new ExceptionDialog(null))
            {
                exDialog.Show(ex, false);
            }
            return false;
        }
    }

    /// <summary>
    /// ファイルを削除する
    /// </summary>
    /// <param name="backupFilePath">ファイルパス</param>
    /// <returns></returns>
    public bool DeleteBackupFile(string backupFilePath)
    {
        // Works on the local file system of the running process, unlike DeleteDatabaseBackupFile
        // which deletes through SQL Server.
        try
        {
            // A path that does not exist counts as success, so deleting twice returns true both
            // times.
            if (System.IO.File.Exists(backupFilePath))
            {
                System.IO.File.Delete(backupFilePath);
            }
            return true;
        }
        catch (Exception ex)
        {
            using (ExceptionDialog exDialog = new ExceptionDialog(null))
            {
                exDialog.Show(ex, false);
            }
            return false;
        }
    }

    /// <summary>
    /// ozoサーバのインストールパスを取得する
    /// </summary>
    /// <returns></returns>
    public string GetBelrafenProgramPath()
    {
        // Pure delegation to SystemSettingHelper.
        return this.SystemSettingHelper.GetBelrafenInstallPath();
    }

    /// <summary>
    /// バックアップ先のパスを取得する
    /// </summary>
    /// <param name="index">パスを特定する列Index</param>
    /// <returns></returns>
    public string GetSavePath(SystemSettingHelper.XmlConfigColIndex index)
    {
        // Only the three backup path columns are read from the configuration; any other column
        // index returns an empty string rather than throwing.
        switch (index)
        {
            //XMLファイルから取得
            case SystemSettingHelper.XmlConfigColIndex.BackupPathDatabase:      //データのバックアップ先
            case SystemSettingHelper.XmlConfigColIndex.BackupPathProgram:       //プログラムのバックアップ先
            case SystemSettingHelper.XmlConfigColIndex.BackupPathFile:          //添付ファイルのバックアップ先
                // The setting value is cast to string, so a non-string value stored for these
                // columns would throw InvalidCastException.
                return (string)this.SystemSettingHelper.GetSystemSettingValue(index);
            default:
                break;
        }
        return string.Empty;
    }

    /// <summary>
    /// バックアップの種類辞書
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, string> GetBackupTypeDic()
    {
        // Built once and the same instance is returned each time, so a caller that changes the
        // dictionary changes it for later calls on this object.
        if (null == BackupTypeDic)
        {
            BackupTypeDic = new Dictionary<string, string>();
            // Keys are the BackupType enum names (for example "Database"), values are the display
            // labels shown to users.
            BackupTypeDic[BackupType.Database.ToString()] = "データベース";
            BackupTypeDic[BackupType.ProgramFile.ToString()] = "プログラムファイル";
            BackupTypeDic[BackupType.AttachmentFile.ToString()] = "添付ファイル";
        }
        return BackupTypeDic;
    }

    /// <summary>
    /// 添付ファイル格納場所格納辞書（検証用）
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, string> GetAttachmentPathDic(string databaseName)
    {
        // Convenience overload that never throws for missing folders.
        return GetAttachmentPathDic(databaseName, false);
    }

    /// <summary>
    /// 添付ファイル格納場所格納辞書（検証用）
    /// </summary>
    /// <returns></returns>
    /// <param name="raiseException">指定したフォルダが存在していないかアクセスできない場合に、例外をスローします</param>
    public Dictionary<string, string> GetAttachmentPathDic(string databaseName, bool raiseException)
    {
        // GROUP BY on the path collapses rows that share a folder; MAX picks one ini_type and
        // ini_entry per path, so each distinct folder appears once in the result.
        StringBuilder sb = new StringBuilder();

        sb.AppendLine("SELECT ");
        sb.AppendLine(" MAX(ini_type) AS ini_type, MAX(ini_entry) AS ini_entry,");
        sb.AppendLine(" CAST(ini_variable AS nvarchar(MAX)) AS ini_variable");
        sb.AppendLine("FROM ini_application ");
        sb.AppendLine("WHERE ini_entry IN @pIniEntries");
        sb.AppendLine("GROUP BY CAST(ini_variable AS nvarchar(MAX))");

        Dictionary<string, string> attachmentPathDic = new Dictionary<string, string>();

        // DBへアクセスしてパスを取得
        string connStr = CreateConnectionString(databaseName);
        // Uses the default 15-second connection string, not the maintenance timeout.
        using (SqlConnection connection = new SqlConnection(connStr))
        {
            connection.Open();
            // Dapper expands the string array into an IN list of five parameters and returns
            // dynamic rows, which are read below through IDictionary<string, object>.
            var queryResult = connection.Query(sb.ToString(), new { pIniEntries = new string[] { @"DOWNLOADDIR", @"ROOTDIR", @"RSSSAVEDIR", @"HISTORYDIRECOTRY", @"STEMPFILEPATH" } });

            // 取得したパスチェック
            foreach (IDictionary<string, object> row in queryResult)
            {
                // When raiseException is set, the first folder that Directory.Exists cannot see
                // aborts the whole call with DirectoryNotFoundException; later rows are not
                // checked.
                string path = (string)row["ini_variable"];

                if (raiseException && !Directory.Exists(path))
                {
                    string msg = string.Format("フォルダが存在していないかアクセスできないため、バックアップできません。\r\n下記のフォルダを確認してください。\r\n[{0}]", path);

                    throw new DirectoryNotFoundException(msg);
                }

                //Key文字列 
                string iniType = (string)row["ini_type"];
                string iniEntry = (string)row["ini_entry"];
                // Key is "<ini_type>_<ini_entry>", e.g. type "app" and entry "ROOTDIR" give
                // "app_ROOTDIR"; if two rows produce the same key, the later row's path overwrites
                // the earlier one.
                string key = string.Format("{0}_{1}", iniType, iniEntry);

                attachmentPathDic[key] = path;
            }
        }

        return attachmentPathDic;
    }

    /// <summary>
    /// 添付ファイル格納場所格納辞書（検証用）
    /// </summary>
    /// <returns></returns>
    /// <param name="raiseException">指定したフォルダが存在していないかアクセスできない場合に、例外をスローします</param>
    public Dictionary<string, string> GetAttachmentPathDic(string databaseName, string virtualServerName, bool raiseException)
    {
        // Same query and key scheme as the two-argument overload, but rows pointing inside this
        // virtual server's temp folder are left out and replaced by a single temp entry.
        StringBuilder sb = new StringBuilder();

        sb.AppendLine("SELECT ");
        sb.AppendLine(" MAX(ini_type) AS ini_type, MAX(ini_entry) AS ini_entry,");
        sb.AppendLine(" CAST(ini_variable AS nvarchar(MAX)) AS ini_variable");
        sb.AppendLine("FROM ini_application ");
        sb.AppendLine("WHERE ini_entry IN @pIniEntries");
        sb.AppendLine("GROUP BY CAST(ini_variable AS nvarchar(MAX))");

        Dictionary<string, string> attachmentPathDic = new Dictionary<string, string>();

        // DBへアクセスしてパスを取得
        string connStr = CreateConnectionString(databaseName);
        using (SqlConnection connection = new SqlConnection(connStr))
        {
            connection.Open();
            // The temp base is "<default temp folder>\<virtualServerName>"; it is computed after
            // the query but before the rows are filtered.
            var queryResult = connection.Query(sb.ToString(), new { pIniEntries = new string[] { @"DOWNLOADDIR", @"ROOTDIR", @"RSSSAVEDIR", @"HISTORYDIRECOTRY", @"STEMPFILEPATH" } });

            //テンポラリ退避先ベース
            string tempBasePath = Path.Combine(this.SystemSettingHelper.GetDefaultTempFolderPath(), virtualServerName);

            // 取得したパスチェック
            foreach (IDictionary<string, object> row in queryResult)
            {
                // IndexOf returning -1 means the path does not contain the temp base anywhere, so
                // only those rows are kept; the comparison is a plain substring match on the whole
                // path.
                string path = (string)row["ini_variable"];

                //テンポラリー退避先は対象外
                if (0 > path.IndexOf(tempBasePath))
                {
                    // The existence check applies only to kept rows; the temp entry added after
                    // the loop is never checked.
                    if (raiseException && !Directory.Exists(path))
                    {
                        string msg = string.Format("フォルダが存在していないかアクセスできないため、バックアップできません。\r\n下記のフォルダを確認してください。\r\n[{0}]", path);

                        throw new DirectoryNotFoundException(msg);
                    }

                    //Key文字列 
                    string iniType = (string)row["ini_type"];
                    // Key format is the same "<ini_type>_<ini_entry>" as the other overload.
                    string iniEntry = (string)row["ini_entry"];
                    string key = string.Format("{0}_{1}", iniType, iniEntry);

                    attachmentPathDic[key] = path;
                }
            }


            //Tempフォルダ退避先は取得した結果から直接作り出す。
            attachmentPathDic[string.Format("temp_{0}", virtualServerName)] = tempBasePath;

            // The temp entry is keyed "temp_<virtualServerName>" and is always present in the
            // returned dictionary, even when the query returned no rows.
            return attachmentPathDic;
        }
    }


    /// <summary>
    /// 指定した行列数の１行目にヘッダー行を追加させた DataTableを生成
    /// </summary>
    /// <param name="maxColumnIndex"></param>
    /// <param name="enumType"></param>
    /// <returns></returns>
    protected DataTable CreateDataTable(int maxColumnIndex, Type enumType)
    {
        // Passes an empty table name to the three-argument overload.
        return CreateDataTable(maxColumnIndex, enumType, string.Empty);
    }

    /// <summary>
    /// 指定した行列数の１行目にヘッダー行を追加させた DataTableを生成
    /// </summary>
    /// <param name="maxColumnIndex"></param>
    /// <param name="enumType"></param>
    /// <param name="tableName"></param>
    /// <returns></returns>
    protected DataTable CreateDataTable(int maxColumnIndex, Type enumType, string tableName)
    {
        // Table construction is entirely delegated to DataHelper; maxColumnIndex and the enum type
        // are passed through unchanged.
        return DataHelper.CreateDataTable(maxColumnIndex, enumType, tableName);
    }

    /// <summary>
    /// 指定したXMLファイルを読み込む。
    /// 読み込みに失敗した場合は「読み込むXMLファイルの最大列数＋１」の列数を持った１行のみのDataSetを作成する
    /// </summary>
    /// <param name="fileType"></param>
    /// <param name="maxColumnIndex">読み込むXMLファイルの最大列数の値</param>
    /// <param name="enumType"></param>
    /// <returns></returns>
    protected DataSet ReadXmlData(MaintenanceFileType fileType, int maxColumnIndex, Type enumType)
    {
        // Any exception, including a corrupt or locked file, is swallowed and replaced by a fresh
        // DataSet, so a later WriteXml of that result would overwrite the existing file.
        try
        {
            string xmlFilePath = GetXmlFilePath(fileType);

            DataSet dsXml = XmlHelper.Read(xmlFilePath);

            if (dsXml.Tables.Count == 0)
            {
                // Same fallback as the catch path when the file parses but contains no tables.
                dsXml = DataHelper.CreateDataSet(maxColumnIndex, enumType);

            }

            return dsXml;
        }
        catch (Exception)
        {
            return DataHelper.CreateDataSet(maxColumnIndex, enumType);
        }
    }

    /// <summary>
    /// 指定したXMLのデータを更新する
    /// </summary>
    /// <param name="rowIndex">行インデックス</param>
    /// <param name="colIndex">列インデックス</param>
    /// <param name="value">設定する値</param>
    protected void EditXmlData(MaintenanceFileType fileType, int rowIndex, int colIndex, string value)
    {
        // Read-modify-write of the whole file: the file is reread on each call, one cell is set,
        // and the full DataSet is written back.
        string xmlFilePath = GetXmlFilePath(fileType);

        DataSet dsXml = XmlHelper.Read(xmlFilePath);
        // An out-of-range row or column index throws before XmlHelper.Write runs, so the file is
        // left unchanged on that failure.
        dsXml.Tables[0].Rows[rowIndex][colIndex] = value;

        XmlHelper.Write(dsXml, xmlFilePath);

        dsXml.Dispose(); dsXml = null;
    }

    /// <summary>
    /// 指定したXMLのデータを更新する
    /// </summary>
    /// <param name="tableName">テーブル名</param>
    /// <param name="rowIndex">行インデックス</param>
    /// <param name="colIndex">列インデックス</param>
    /// <param name="value">設定する値</param>
    protected void EditXmlData(MaintenanceFileType fileType, string tableName, int rowIndex, int colIndex, string value)
    {

        // Same as the index-based overload but addresses the table by name; a name not present in
        // the file makes the indexer return null and the assignment throw before anything is
        // written.
        string xmlFilePath = GetXmlFilePath(fileType);

        DataSet dsXml = XmlHelper.Read(xmlFilePath);
        dsXml.Tables[tableName].Rows[rowIndex][colIndex] = value;

        XmlHelper.Write(dsXml, xmlFilePath);

        dsXml.Dispose(); dsXml = null;
    }

    /// <summary>
    /// 設定ファイルを出力する
    /// </summary>
    /// <param name="dsXml"></param>
    /// <param name="fileType"></param>
    protected void WriteXml(DataSet dsXml, MaintenanceFileType fileType)
    {
        // Replaces the whole file with the given DataSet; nothing is merged with what is on disk.
        string xmlFilePath = GetXmlFilePath(fileType);

        XmlHelper.Write(dsXml, xmlFilePath);
    }

    /// <summary>
    /// バックアップ履歴の空データを作成する
    /// </summary>
    /// <returns></returns>
    protected DataSet CreateEmptyBackupHistory()
    {
        // Builds a DataSet holding one table named "history" whose columns come from
        // XmlHistoryColIndex with maxColumnIndex 7.
        using (DataSet ds = new DataSet())
        {
            ds.Tables.Add(CreateDataTable(7, typeof(XmlHistoryColIndex), BACKUP_HISOTRY_TABLE_NAME));
            return ds;
        }
    }


    /// <summary>
    /// SQL パーセントに関する進捗状態を取得
    /// </summary>
    /// <param name="progressMessage"></param>
    protected void GetSqlPercentage(string progressMessage)
    {
        // Progress lines end with " パーセント処理されました。"; for "45 パーセント処理されました。" lastIndex is 2 and the
        // prefix "45" is parsed.
        int lastIndex = progressMessage.LastIndexOf(@" パーセント処理されました。");

        //処理中パーセントが見つからない場合は終了
        if (lastIndex < 1)
        {
            // A result of -1 (text absent) or 0 (no number before the text) leaves
            // ProgressPercentage untouched.
            return;
        }

        int val = 0;

        // A prefix that is not a plain integer is ignored, so ProgressPercentage keeps its
        // previous value.
        if (int.TryParse(progressMessage.Substring(0, lastIndex), out val))
        {
            ProgressPercentage = val;
        }
    }

    /// <summary>
    /// ファイルの存在確認
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>

    protected bool ExistDatabaseBackupFile(string filePath)
    {
        // Checks existence on the SQL Server machine through xp_fileexist, so the path is resolved
        // with the server's drives and permissions, not the client's.
        bool isExist = false;

        string connStr = CreateConnectionString(@"master");

        using (SqlConnection con = new SqlConnection(connStr))
        {
            con.Open();

            using (SqlCommand cmd = con.CreateCommand())
            {
                // Command timeout is copied from the connection timeout, which is 15 seconds from
                // the default connection string.
                cmd.CommandTimeout = con.ConnectionTimeout;
                cmd.CommandText = @"xp_fileexist";
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue(@"@file_path", filePath);
                // @file_exists is registered as an output parameter; after execution its value is
                // nonzero when the file exists and Convert.ToBoolean turns that into the result.
                cmd.Parameters.AddWithValue(@"@file_exists", 0);
                cmd.Parameters[@"@file_exists"].Direction = ParameterDirection.Output;

                cmd.ExecuteNonQuery();

                //判定値
                isExist = Convert.ToBoolean(cmd.Parameters[@"@file_exists"].Value);
            }
        }

        return isExist;
    }

    /// <summary>
    /// 指定された ディレクトリが存在しているかどうか
    /// </summary>
    /// <param name="directoryPath">対象のフォルダパス</param>
    /// <returns></returns>
    protected bool ExistDatabaseBackupDirectory(string directoryPath)
    {
        // Delegates to SystemSettingHelper.
        return this.SystemSettingHelper.ExistDirectory(directoryPath);
    }

    /// <summary>
    /// サービスを起動します。
    /// </summary>
    /// <returns></returns>
    protected bool StartColdFusionServices()
    {
        // ShowDialog blocks the calling UI thread until the worker finishes; the marquee style
        // means the bar does not reflect the reported percentages.
        using (ProgressDialog pd = new ProgressDialog(StartColdFusionServices_DoWork))
        {
            pd.ProgressBarStyle = ProgressBarStyle.Marquee;
            pd.ShowDialog();
        }
        // Returns true whenever the dialog closes; it does not reflect whether each service
        // actually started.
        return true;
    }

    /// <summary>
    /// サービスを停止します。
    /// </summary>
    /// <returns></returns>
    protected bool StopColdFusionServices()
    {
        // Same pattern as StartColdFusionServices, running the stop routine on the dialog's
        // worker.
        using (ProgressDialog pd = new ProgressDialog(StopColdFusionServices_DoWork))
        {
            pd.ProgressBarStyle = ProgressBarStyle.Marquee;
            pd.ShowDialog();
        }
        // Returns true whenever the dialog closes, whatever happened to the services.
        return true;
    }
    #endregion

    #region ダイアログ表示

    /// <summary>
    /// エラーダイアログを表示する
    /// </summary>
    /// <param name="ex"></param>
    protected void ShowExceptionDialog(Exception ex)
    {
        // A null exception shows nothing.
        if (ex == null) { return; }

        // The dialog is created without an owner and disposed as soon as Show returns.
        using (ExceptionDialog exdialog = new ExceptionDialog(null))
        {
            exdialog.Show(ex, false);
        }
    }

    #endregion ダイアログ表示

    #region バックアップ関連

    /// <summary>
    /// バックアップ用のデバイスを作る
    /// </summary>
    /// <param name="con"></param>
    /// <param name="filePath"></param>
    /// <param name="deviceName"></param>
    private void CreateBackupDevice(SqlConnection con, string filePath, string deviceName)
    {
        // Registers a disk dump device whose logical name points at filePath; the logical name
        // must not already exist or sp_addumpdevice fails.
        using (SqlCommand cmd = con.CreateCommand())
        {
            // Uses the connection's timeout as the command timeout, so callers control both
            // through the connection string.
            cmd.CommandTimeout = con.ConnectionTimeout;
            cmd.CommandText = @"sp_addumpdevice";
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.AddWithValue(@"@devtype", @"disk");
            cmd.Parameters.AddWithValue(@"@logicalname", deviceName);
            cmd.Parameters.AddWithValue(@"@physicalname", filePath);

            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// バックアップデバイスを削除する
    /// </summary>
    /// <param name="con"></param>
    /// <param name="deviceName"></param>
    private void DropBackupDevice(SqlConnection con, string deviceName)
    {
        // Removes the logical device; passing delfile also deletes the physical file it points to,
        // which is what DeleteDatabaseBackupFile relies on.
        using (SqlCommand cmd = con.CreateCommand())
        {
            cmd.CommandTimeout = con.ConnectionTimeout;
            cmd.CommandText = @"sp_dropdevice";
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.AddWithValue(@"@logicalname", deviceName);
            cmd.Parameters.AddWithValue(@"@delfile", @"delfile");

            cmd.ExecuteNonQuery();
        }
    }

    #endregion バックアップ関連

    #region サービス操作

    /// <summary>
    /// サービスを開始する.
    /// </summary>
    /// <param name="serviceName">サービス名</param>
    private void StartService(String serviceName)
    {
        // ServiceController looks the service up by name; if none is installed, reading Status
        // throws InvalidOperationException.
        using (ServiceController services = new ServiceController(serviceName))
        {
            // Only a fully Stopped service is started; one in a pending or paused state is left as
            // is.
            if (ServiceControllerStatus.Stopped == services.Status)
            {
                services.Start();
                // WaitForStatus without a timeout blocks until the service reaches Running, which
                // stalls the worker if it never does.
                services.WaitForStatus(ServiceControllerStatus.Running);
            }
        }
    }

    /// <summary>
    /// サービスを停止する
    /// </summary>
    /// <param name="serviceName">サービス名</param>
    private void StopService(String serviceName)
    {
        using (ServiceController services = new ServiceController(serviceName))
        {
            // Only a Running service is stopped; pending or paused services are skipped.
            if (ServiceControllerStatus.Running == services.Status)
            {
                services.Stop();
                // Blocks without a timeout until the service reports Stopped, so the next service
                // in the sequence is handled only afterwards.
                services.WaitForStatus(ServiceControllerStatus.Stopped);
            }
        }
    }

    #endregion サービス操作
}
}
