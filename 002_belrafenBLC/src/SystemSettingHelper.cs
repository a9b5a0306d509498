/*
 * Keeps the server-side maintenance settings in two XML files under a Config folder beside the
 * running executable. One file holds a row of SQL Server, backup path, history count and mail
 * settings, and the other a list of recipient mail addresses. A single shared instance is built by
 * the static initializer and handed out by GetInstance. GetSystemConfig loads the row and decrypts
 * its two password columns, while WriteSystemConfig and the Update methods write values back,
 * encrypting passwords first. Connection strings built from the row drive the server checks
 * (xp_fileexist, product version, sysadmin membership), and registry reads give the install path,
 * temp folder and a version number.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Dapper;
using Microsoft.Win32;
using belrafen.Utilities;
using belrafen.Utilities.Cryptograms;
using belrafen.Utilities.Database;
using belrafen.Utilities.Xml;

namespace belrafen.BLC
{
    /// <summary>
    /// システム設定共通の情報を提供するクラスです。
    /// </summary>
    public class SystemSettingHelper
    {
        /// <summary>
        /// 配列シート列インデックス
        /// </summary>
        public enum XmlConfigColIndex
        {
            /// <summary>SQLServer：ホスト名</summary>
            SqlServerHost,
            /// <summary>SQLServer：ログインユーザ名</summary>
            SqlServerLoginUser,
            /// <summary>SQLServer：パスワード</summary>
            SqlServerPassword,
            /// <summary>SQLServer：ログインタイプ</summary>
            SqlServerLoginType,
            /// <summary>バックアップパス（データベースバックアップ）</summary>
            BackupPathDatabase,
            /// <summary>バックアップパス（プログラムファイルバックアップ）</summary>
            BackupPathProgram,
            /// <summary>バックアップパス（添付ファイルバックアップ）</summary>
            BackupPathFile,

            /// <summary>バックアップ保存数（データベースバックアップ）</summary>
            MaxHistoryCountDatabase,
            /// <summary>バックアップ保存数（プログラムファイルバックアップ）</summary>
            MaxHistoryCountProgram,
            /// <summary>バックアップ保存数（添付ファイルバックアップ）</summary>
            MaxHistoryCountFile,

            /// <summary>SMTPサーバ </summary>
            MailSmtpSever,
            /// <summary>SMTPサーバポート</summary>
            MailSmtpPort,
            /// <summary>SMTPサーバ ユーザ名</summary>
            MailUser,
            /// <summary>SMTPサーバ パスワード</summary>
            MailPassword,
            /// <summary>送信元アドレス</summary>
            MailSourceAddress,
            /// <summary>送信用SSL</summary>
            MailSSL,
            /// <summary>送信用TSL</summary>
            MailTLS,
        }

        /// <summary>
        /// 設定ファイルの種類
        /// </summary>
        public enum ConfigFileType
        {
            /// <summary>システムのバックアップ設定ファイル</summary>
            ServerConfig = 0,
            /// <summary>メール送信先アドレス格納先ファイル</summary>
            SendMailAddress = 1,
        }

        #region フィールド

        /// <summary>
        /// Both file names are joined to the Config folder in the constructor. The resulting paths
        /// can later be replaced through ConfigFilePath and SendMailPath.
        /// </summary>
        private const string CONFIG_FILE_NAME = "belrafenServerConfig.xml";
        private const string SEND_MAIL_CONFIG_FILE_NAME = "belrafenSendMailAddress.xml";
        /// <summary>
        /// Used as the table name of an empty configuration and as the parent element name for
        /// every ConfigHelper.Write call.
        /// </summary>
        private const string CONFIG_ELEMENT_NAME = "configuration";
        /// <summary>
        /// The data set, table and column names are shared by the empty template and by
        /// UpdateMailSendAddress, so the written file and the fallback have the same shape.
        /// </summary>
        private const string SEND_MAIL_DATASET_NAME = "Mail";
        private const string SEND_MAIL_TABLE_NAME = "SendMailAddress";
        private const string SEND_MAIL_ADDRESS_COL_NAME = "MailAddress";
        /// <summary>
        /// The only instance, since the constructor is private. All callers share its
        /// ConfigFilePath and SendMailPath.
        /// </summary>
        private static SystemSettingHelper _SystemSettingHelper = new SystemSettingHelper();

        #endregion

        #region プロパティ
        /// <summary>
        /// システム設定共通の情報を提供するHelperのインスタンスを取得します。
        /// </summary>
        public static SystemSettingHelper GetInstance
        {
            // Returns the same object every time, so a path set on it by one caller is seen by all
            // others.
            get { return _SystemSettingHelper; }
        }

        /// <summary>
        /// 設定ファイルパス（バックアップ等設定ファイル）
        /// </summary>
        public string ConfigFilePath { get; set; }

        /// <summary>
        /// 設定ファイルパス（送信先メールアドレス設定ファイル）
        /// </summary>
        public string SendMailPath { get; set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// DefaultConstructor
        /// </summary>
        private SystemSettingHelper()
        {
            // ExecutablePath is the full path of the running program, so the Config folder sits
            // beside the executable regardless of the current directory.
            string rootPath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            // For example, an executable in C:\app gives C:\app\Config\belrafenServerConfig.xml.
            this.ConfigFilePath = Path.Combine(rootPath, string.Format(@"Config\{0}", CONFIG_FILE_NAME));
            this.SendMailPath = Path.Combine(rootPath, string.Format(@"Config\{0}", SEND_MAIL_CONFIG_FILE_NAME));
        }
        #endregion

        #region パブリック メソッド

        /// <summary>
        ///  XMLファイルからバックアップ設定データを読み込み、データテーブルとして返します。
        /// </summary>
        /// <returns>バックアップ設定テーブル</returns>
        public DataTable GetSystemConfig()
        {
            try
            {
                // Any exception, whether from reading the file or from decrypting a password, is
                // caught below and turns into an empty configuration table.
                using (DataSet xmlds = XmlHelper.Read(this.ConfigFilePath))
                {
                    // A data set with no table is treated the same as a failed read.
                    if (xmlds.Tables.Count == 0)
                    {
                        return CreateEmptySystemConfig();
                    }
                    else
                    {
                        // Only the first row is decrypted and used. With zero rows the table is
                        // returned as it is, with no rows.
                        if (xmlds.Tables[0].Rows.Count != 0)
                        {
                            DataRow dr = xmlds.Tables[0].Rows[0];
                            string password = Convert.ToString(dr[(int)XmlConfigColIndex.SqlServerPassword]);
                            string mailPassword = Convert.ToString(dr[(int)XmlConfigColIndex.MailPassword]);
                            // Decryption replaces the values in the loaded row only. The file
                            // keeps the encrypted text, and callers get the decrypted passwords
                            // whenever a row exists.
                            dr[(int)XmlConfigColIndex.SqlServerPassword] = SymmetricCrypt.Decrypt(password);
                            dr[(int)XmlConfigColIndex.MailPassword] = SymmetricCrypt.Decrypt(mailPassword);
                        }
                        return xmlds.Tables[0];
                    }
                }
            }
            catch (Exception)
            {
                return CreateEmptySystemConfig();
            }
        }
        /// <summary>
        /// 空のシステム構成テーブルの作成（パブリック）
        /// </summary>
        /// <returns></returns>
        public DataTable CreateEmptySystemConfig()
        {
            // 16 is the largest column index, so the table has all 17 XmlConfigColIndex columns.
            return DataHelper.CreateDataTable(16, typeof(XmlConfigColIndex), CONFIG_ELEMENT_NAME);
        }

        /// <summary>
        /// システムが設定済みかを判定します（SQLServerの設定が済んでいれば設定済みとみなす）
        /// </summary>
        /// <returns></returns>
        public bool IsSystemConfigured()
        {
            // Reads the file again on each call. A configuration without a row, or with an empty
            // host, counts as not configured.
            var dttl = this.GetSystemConfig();
            // SQLServerのホスト名が設定されていれば設定済みとみなす
            return dttl.Rows.Count != 0 && !string.IsNullOrEmpty(Convert.ToString(dttl.Rows[0][(int)XmlConfigColIndex.SqlServerHost]));
        }

        /// <summary>
        /// 現在の設定情報から、SQL-Serverへの接続文字列を生成する
        /// </summary>
        /// <param name="dataBaseName"></param>
        /// <returns></returns>
        public string CreateConnectionString(string dataBaseName, int timeOut)
        {
            try
            {
                // Each call reloads the settings, so a change written to the file is used by the
                // next connection string.
                var dttl = this.GetSystemConfig();
                if (dttl.Rows.Count == 0)
                {
                    return string.Empty;
                }
                else
                {
                    DataRow dr = dttl.Rows[0];

                    SqlConnectionStringBuilder scsb = new SqlConnectionStringBuilder();
                    scsb.DataSource = Convert.ToString(dr[(int)XmlConfigColIndex.SqlServerHost]);
                    scsb.InitialCatalog = dataBaseName;
                    // ConnectTimeout is in seconds. A negative value makes the builder throw, and
                    // the catch turns that into an empty string.
                    scsb.ConnectTimeout = timeOut;

                    // The comparison is exact and case-sensitive. Only windows selects integrated
                    // security, while Windows, an empty value or anything else falls to the SQL
                    // login branch.
                    if (Convert.ToString(dr[(int)XmlConfigColIndex.SqlServerLoginType]) == "windows")
                    {
                        scsb.IntegratedSecurity = true;
                        return scsb.ToString();
                    }
                    else
                    {
                        scsb.UserID = Convert.ToString(dr[(int)XmlConfigColIndex.SqlServerLoginUser]);
                        // The password has already been decrypted by GetSystemConfig, so it goes
                        // into the string as read.
                        scsb.Password = Convert.ToString(dr[(int)XmlConfigColIndex.SqlServerPassword]);
                        return scsb.ToString();
                    }
                }
            }
            catch (Exception)
            {
                // An empty result reaches callers such as SqlConnection unchanged, so a missing
                // configuration shows up when the connection is opened.
                return string.Empty;
            }
        }

        /// <summary>
        /// データベース設定情報をxmlファイルに書き込みます。パスワードは暗号化して書き込み。
        /// </summary>
        /// <param name="dtConfig"></param>
        public void WriteSystemConfig(DataTable dtConfig)
        {
            // Requires at least one row. The passwords are encrypted in the caller's own row, so
            // after this call dtConfig holds the encrypted values.
            string password = Convert.ToString(dtConfig.Rows[0][(int)XmlConfigColIndex.SqlServerPassword]);
            string mailPassword = Convert.ToString(dtConfig.Rows[0][(int)XmlConfigColIndex.MailPassword]);
            dtConfig.Rows[0][(int)XmlConfigColIndex.SqlServerPassword] = SymmetricCrypt.Encrypt(password);
            dtConfig.Rows[0][(int)XmlConfigColIndex.MailPassword] = SymmetricCrypt.Encrypt(mailPassword);

            // configuration 要素の下に列ごとの要素を列の順に書き込む（Update系メソッドと同じ形式）
            Dictionary<string, string> datas = new Dictionary<string, string>();
            foreach (DataColumn column in dtConfig.Columns)
            {
                // Every column of row 0 becomes one element named after the column. DBNull and
                // null are written as empty strings by Convert.ToString.
                datas.Add(column.ColumnName, Convert.ToString(dtConfig.Rows[0][column]));
            }
            ConfigHelper.Write(this.ConfigFilePath, CONFIG_ELEMENT_NAME, datas);
        }   
 
        /// <summary>
        /// データベース接続設定を更新する
        /// </summary>
        public void UpdateDatabaseConnection(string sHost, string sUser, string sPassword, string sLoginType)
        {
            // Only the password is encrypted, while host, user and login type are stored as given.
            // Each value is a separate Write call keyed by the enum member's name, such as
            // SqlServerHost.
            string encryptPwd = SymmetricCrypt.Encrypt(sPassword);
            ConfigHelper.Write(this.ConfigFilePath, CONFIG_ELEMENT_NAME, XmlConfigColIndex.SqlServerHost.ToString(), sHost);
            ConfigHelper.Write(this.ConfigFilePath, CONFIG_ELEMENT_NAME, XmlConfigColIndex.SqlServerLoginUser.ToString(), sUser);
            ConfigHelper.Write(this.ConfigFilePath, CONFIG_ELEMENT_NAME, XmlConfigColIndex.SqlServerPassword.ToString(), encryptPwd);
            ConfigHelper.Write(this.ConfigFilePath, CONFIG_ELEMENT_NAME, XmlConfigColIndex.SqlServerLoginType.ToString(), sLoginType);
        }

        /// <summary>
        /// 履歴保持数の設定を更新する
        /// </summary>
        public void UpdateMaxHistoryCount(string sDatabaseCount, string sProgramCount, string sFileCount)
        {
            // The counts are stored as the given strings, with no parsing or range check here.
            ConfigHelper.Write(this.ConfigFilePath, CONFIG_ELEMENT_NAME, XmlConfigColIndex.MaxHistoryCountDatabase.ToString(), sDatabaseCount);
            ConfigHelper.Write(this.ConfigFilePath, CONFIG_ELEMENT_NAME, XmlConfigColIndex.MaxHistoryCountProgram.ToString(), sProgramCount);
            ConfigHelper.Write(this.ConfigFilePath, CONFIG_ELEMENT_NAME, XmlConfigColIndex.MaxHistoryCountFile.ToString(), sFileCount);
        }

        /// <summary>
        /// バックアップ/復元のパス設定を更新する
        /// </summary>
        public void UpdateBackupPath(string sDatabasePath, string sProgramPath, string sFilePath)
        {
            ConfigHelper.Write(this.ConfigFilePath, CONFIG_ELEMENT_NAME, XmlConfigColIndex.BackupPathDatabase.ToString(), sDatabasePath);
            ConfigHelper.Write(this.ConfigFilePath, CONFIG_ELEMENT_NAME, XmlConfigColIndex.BackupPathProgram.ToString(), sProgramPath);
            ConfigHelper.Write(this.ConfigFilePath, CONFIG_ELEMENT_NAME, XmlConfigColIndex.BackupPathFile.ToString(), sFilePath);
        }

        /// <summary>
        /// メールサーバの更新
        /// </summary>
        public void UpdateMailServer(string sMailServer, string sMailPort, string sMailUser, string sMailPassword, 
                                    string sMailSourceAddress, string sMailSSL)
        {
            // As with the database password, only the mail password is encrypted before writing.
            string encryptPwd = SymmetricCrypt.Encrypt(sMailPassword);
            ConfigHelper.Write(this.ConfigFilePath, CONFIG_ELEMENT_NAME, XmlConfigColIndex.MailSmtpSever.ToString(), sMailServer);
            ConfigHelper.Write(this.ConfigFilePath, CONFIG_ELEMENT_NAME, XmlConfigColIndex.MailSmtpPort.ToString(), sMailPort);
            ConfigHelper.Write(this.ConfigFilePath, CONFIG_ELEMENT_NAME, XmlConfigColIndex.MailUser.ToString(), sMailUser);
            ConfigHelper.Write(this.ConfigFilePath, CONFIG_ELEMENT_NAME, XmlConfigColIndex.MailPassword.ToString(), encryptPwd);
            ConfigHelper.Write(this.ConfigFilePath, CONFIG_ELEMENT_NAME, XmlConfigColIndex.MailSourceAddress.ToString(), sMailSourceAddress);
            ConfigHelper.Write(this.ConfigFilePath, CONFIG_ELEMENT_NAME, XmlConfigColIndex.MailSSL.ToString(), sMailSSL);
        }

        /// <summary>
        /// 送信先メールアドレスの読み込み
        /// </summary>
        /// <returns></returns>
        public DataSet ReadSendMailAddress()
        {
            try
            {
                // A file that yields no table is replaced by the empty template, so callers get a
                // MailAddress table whenever the read succeeds.
                DataSet xmlds = XmlHelper.Read(this.SendMailPath);
                if (xmlds.Tables.Count == 0)
                {
                    xmlds=this.CreateEmptySendMailAddress();
                }
                return xmlds;
            }
            catch (Exception)
            {
                // Any read error returns the same empty template instead of throwing.
                return CreateEmptySendMailAddress();
            }
        }
        /// <summary>
        /// 空の送信先メールアドレステーブルを作成
        /// </summary>
        /// <returns></returns>
        public DataSet CreateEmptySendMailAddress()
        {
            using(DataSet ds=new DataSet(SEND_MAIL_DATASET_NAME))
            {
                ds.Tables.Add(SEND_MAIL_TABLE_NAME);
                ds.Tables[0].Columns.AddRange(new DataColumn[] { new DataColumn(SEND_MAIL_ADDRESS_COL_NAME) });
                return ds;
            }
        }
        /// <summary>
        /// 送信先メールアドレスの更新
        /// </summary>
        /// <param name="mailAddressList">送信先メールアドレス一覧</param>
        public void UpdateMailSendAddress(List<string> mailAddressList)
        {
            using(DataSet ds=new DataSet(SEND_MAIL_DATASET_NAME))
            {
                DataTable dt = ds.Tables.Add(SEND_MAIL_TABLE_NAME);
                DataColumn[] dcs=new DataColumn[]{dt.Columns.Add(SEND_MAIL_ADDRESS_COL_NAME,Type.GetType("System.String"))};
                // The address column is the primary key, so a duplicate in mailAddressList throws
                // a ConstraintException at Rows.Add before anything is written. An empty list
                // writes a table with no rows.
                dt.PrimaryKey=dcs;
                foreach(string mailAddress in mailAddressList)
                {
                    var dr = dt.NewRow();
                    dr[SEND_MAIL_ADDRESS_COL_NAME]=mailAddress;
                    dt.Rows.Add(dr);
                }
                XmlHelper.Write(ds, this.SendMailPath);
            }
        }

        /// <summary>
        /// システム設定値の取得
        /// </summary>
        /// <param name="colIndex">取得対象項目</param>
        /// <returns>設定値</returns>
        public object GetSystemSettingValue(XmlConfigColIndex colIndex)
        {
            DataTable sysConfig = GetSystemConfig();
            if (sysConfig.Rows.Count == 0)
            {
                return null;
            }

            // The enum value is used as the column ordinal, so this relies on the table's columns
            // being in XmlConfigColIndex order. Password columns come back decrypted.
            return (object)sysConfig.Rows[0][(int)colIndex];
        }

        #endregion

        #region パブリック メソッド

        /// <summary>
        /// ディレクトリが存在するかを判定します
        /// </summary>
        /// <param name="directoryPath">ディレクトリパス</param>
        /// <returns>存在する場合:true 存在しない場合:false</returns>
        public bool ExistDirectory(string directoryPath)
        {
            //接続文字列を生成する
            string constr = CreateConnectionString("master", 15);
            // Connects to master with a 15-second connect timeout, using the settings from the
            // configuration file.
            return ExistDirectory(directoryPath, constr);
        }

        /// <summary>
        /// ディレクトリが存在するかを判定します
        /// </summary>
        /// <param name="directoryPath">ディレクトリパス</param>
        /// <returns>存在する場合:true 存在しない場合:false</returns>
        public bool ExistDirectory(string directoryPath, string constr)
        {
            bool result = false;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                conn.Open();
                // xp_fileexist runs on the SQL Server machine, so the path is checked there rather
                // than locally. First throws if the procedure returns no row.
                var dict = conn.Query("xp_fileexist", new { DirectoryPath = directoryPath}, commandType: CommandType.StoredProcedure).First();
                int count = 1;
                foreach (KeyValuePair<string, object> kvp in dict)
                {
                    //sqlserverのxp_fileexistストアドの戻り値の２番目がディレクトリであるかの結果であるので
                    if (count == 2)
                    {
                        result = DataConverter.GetBool(kvp.Value);
                        break;
                    }

                    count++;
                }
            }

            // Stays false when the row has fewer than two columns.
            return result;
        }

        /// <summary>
        /// OZOのインストールパスをレジストリから取得する。
        /// </summary>
        /// <returns>インストールパス</returns>
        public string GetBelrafenInstallPath()
        {
            try
            {
                // A missing key makes OpenSubKey return null and the next line throw, and the
                // catch turns that into an empty string. A missing value instead makes this method
                // return null.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\VELDETO\BELRAFEN");
                string installPath = (string)rk.GetValue("RegInstallDir");
                rk.Close();
                return installPath;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 既定の一時フォルダのパスを取得する。
        /// </summary>
        /// <returns>一時フォルダのパス</returns>
        public string GetDefaultTempFolderPath()
        {
            // A null install path and an empty one both lead to an empty result here.
            string BelrafenInstallPath = GetBelrafenInstallPath();
            if (string.IsNullOrEmpty(BelrafenInstallPath))
            {
                return string.Empty;
            }

            // For example, an install path of D:\BELRAFEN gives D:\BELRAFEN\belrafen\temp.
            return Path.Combine(BelrafenInstallPath, @"belrafen\temp");
        }

        /// <summary>
        /// ColdFusionのバージョンを、レジストリから取得する。
        /// </summary>
        /// <returns>バージョン</returns>
        public int GetColdFusionVersion()
        {
            try
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Adobe\Install Data");
                string[] subKeys = rk.GetSubKeyNames();
                int version = 0;
                for (int i = 0; i < subKeys.Length; i++)
                {
                    // TryParse sets version to 0 on failure, so the first subkey whose name is the
                    // prefix followed by a number wins: the prefix plus 11 gives 11. The method
                    // returns 0 when no name parses or the key is missing.
                    if (int.TryParse(subKeys[i].Replace("Adobe ColdFusion ", string.Empty), out version))
                    {
                        break;
                    }
                }
                rk.Close();
                return version;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// SQL Server のバージョンが SQL Server 2012 より前かを判定します。
        /// </summary>
        /// <param name="constr">接続文字列</param>
        /// <returns>2012より前: true それ以外: false</returns>
        public bool IsUseWindowsLogin(string constr)
        {
            // The result is true only when the server reports a version lower than this one. The
            // exact version 11.0.2100.60 gives CompareTo 0 and so false.
            Version ver = new Version("11.0.2100.60");
            string productVersion = string.Empty;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                conn.Open();
                var dictList = conn.Query(@"SELECT SERVERPROPERTY('productversion') AS ProductVersion", "");
                foreach (IDictionary<string, object> dict in dictList)
                {
                    productVersion = Convert.ToString(dict["ProductVersion"]);
                }
            }

            // If the query returned no row, productVersion stays empty and the Version constructor
            // throws.
            Version sqlVer = new Version(productVersion);

            int compareResult = ver.CompareTo(sqlVer);

            return compareResult > 0;
        }

        /// <summary>
        /// ログインアカウントに、sysadmin権限が付与されているか判定します。
        /// </summary>
        /// <param name="constr">接続文字列</param>
        /// <param name="UseWindowsLogin">WindowsAuthentication を使用するか</param>
        /// <returns>付与されていないアカウント名</returns>
        public string HasSysAdminPrincipal(string constr, bool UseWindowsLogin)
        {
            // The connection string is parsed back to learn its authentication mode and user name.
            SqlConnectionStringBuilder scsb = new SqlConnectionStringBuilder(constr);

            // With integrated security the current Windows login itself is not checked. The SYSTEM
            // account is checked only when UseWindowsLogin is true, and otherwise the result is
            // empty without any query.
            if (scsb.IntegratedSecurity)
            {
                string systemName = "NT AUTHORITY\\SYSTEM";

                if (UseWindowsLogin && !HasSysAdminPrincipal(constr, systemName))
                {
                    return string.Format("システムアカウント[{0}]に、sysadmin権限が付与されていません。\r\nSQL Server のセキュリティ情報を確認してください。", systemName);
                }
            }
            else if (!HasSysAdminPrincipal(constr, scsb.UserID))
            {
                return string.Format("指定のアカウント[{0}]に、sysadmin権限が付与されていません。\r\nSQL Server のセキュリティ情報を確認してください。", scsb.UserID);
            }

            // An empty string means the check passed or was skipped. Any other result is a message
            // naming the account.
            return string.Empty;
        }

        /// <summary>
        /// ログインアカウントに、sysadmin権限が付与されているか判定します。
        /// </summary>
        /// <param name="constr">接続文字列</param>
        /// <param name="login">ログインアカウント</param>
        /// <returns>付与されている: true 付与されていない: false</returns>
        private bool HasSysAdminPrincipal(string constr, string login)
        {
            //権限を確認するSQLを生成する
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT ");
            sql.AppendLine("rm.member_principal_id ");
            sql.AppendLine("FROM sys.server_role_members AS rm");
            sql.AppendLine(" INNER JOIN sys.server_principals AS p");
            sql.AppendLine(" ON rm.member_principal_id = p.principal_id AND p.name = @login");
            // Only membership in the sysadmin role counts. Any row makes the result true.
            sql.AppendLine(" INNER JOIN sys.server_principals AS r");
            sql.AppendLine(" ON rm.role_principal_id = r.principal_id AND r.name = @role");

            // Stays empty when no row matches, and the return turns that into false.
            string principalId = string.Empty;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                conn.Open();
                // Login and role go in as parameters. Only the id from the last row read is kept.
                var dictList = conn.Query(sql.ToString(), new { login = login, role = "sysadmin" });
                foreach (IDictionary<string, object> dict in dictList)
                {
                    principalId = Convert.ToString(dict["member_principal_id"]);
                }
            }

            return !string.IsNullOrEmpty(principalId);
        }

        #endregion
    }
}
