/*
 * Integration tests for the backup, restore and SQL helper code, run against a local Python server
 * script that SqlClient connects to over TCP. SqlServerStub is an xUnit class fixture: it writes
 * JSON files describing logins and databases into a temporary folder, starts the script on a free
 * port, and kills the process on disposal. Each SqlTests test gets the one shared fixture, calls
 * Blc.Reset and points the database settings at that port as the sysadmin login. Tests may add
 * more JSON tables to the data folder before querying. Outcomes are checked through returned
 * strings, the history table and files on disk.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using belrafen.BLC.DataMaintenance;
using belrafen.Utilities.Database;
using Col = belrafen.BLC.SystemSettingHelper.XmlConfigColIndex;

namespace belrafen.Tests
{
    /// <summary>Starts the SQL Server stand-in (stubs/sqlserver) on a data folder laid out for the tests.</summary>
    public sealed class SqlServerStub : IDisposable
    {
        /// <summary>
        /// The started python3 process, kept so Dispose can kill it.
        /// </summary>
        private readonly Process process;
        /// <summary>
        /// Field initializers run before the constructor body, so the port and the data folder
        /// exist before any file is written or the process is started.
        /// </summary>
        public readonly int Port = Blc.FreePort();
        /// <summary>
        /// Folder the server is given: each subfolder is a database, and a JSON file with columns
        /// and rows inside it is queried as a table of the same name, as with users and conv.
        /// </summary>
        public readonly string Data = Ui.TempDir();

        public SqlServerStub()
        {
            // Three logins with different role lists, and only the first holds sysadmin; the
            // setting checks expect an empty result for that login and a message for each of the
            // other two.
            Write("server.json", "{\"productversion\": \"13.0.5026.0\", \"edition\": \"Standard Edition (64-bit)\", \"logins\": {"
                + "\"sa\": {\"password\": \"Pass1\", \"principal_id\": 1, \"roles\": [\"sysadmin\"]},"
                + "\"reader\": {\"password\": \"Pass2\", \"principal_id\": 2, \"roles\": []},"
                + "\"operator\": {\"password\": \"Pass3\", \"principal_id\": 3, \"roles\": [\"dbcreator\"]}}}");
            // Each database folder holds database.json with its id and recovery model; the SIMPLE
            // model of the second database is what makes its scheduled log backup fail.
            Write("master/database.json", "{\"database_id\": 1, \"recovery_model\": \"SIMPLE\"}");
            Write("belrafen1/database.json", "{\"database_id\": 5, \"recovery_model\": \"FULL\"}");
            // Two rows in users; the restore test backs this table up, overwrites it and expects
            // the first value, 1, to come back.
            Write("belrafen1/users.json", "{\"columns\": [[\"id\", \"int\"]], \"rows\": [[1], [2]]}");
            Write("belrafen2/database.json", "{\"database_id\": 6, \"recovery_model\": \"SIMPLE\"}");
            Write("Thunderbird_db/database.json", "{\"database_id\": 7, \"recovery_model\": \"FULL\"}");
            Write("other/database.json", "{\"database_id\": 8, \"recovery_model\": \"FULL\"}");
            // python3 is resolved from the PATH; the script path is built from the repository
            // root, and the port and data folder are passed as arguments, with each path quoted so
            // spaces survive.
            var info = new ProcessStartInfo("python3", string.Format("\"{0}\" --port {1} --data \"{2}\"",
                Path.Combine(Blc.Repo, "stubs", "sqlserver", "tds_server.py"), Port, Data)) { UseShellExecute = false };
            process = Process.Start(info);
            // This wait happens before the constructor returns, so tests only run after it.
            Blc.WaitForPort(Port);
        }

        /// <summary>
        /// Writes a JSON file relative to the data folder, creating any subfolders first; tests
        /// call it after start-up to add tables such as conv or ini_application or to replace
        /// users, and later queries see the new contents.
        /// </summary>
        public void Write(string name, string json)
        {
            string path = Path.Combine(Data, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, json);
        }

        /// <summary>
        /// Builds a SQL-login connection string to the loopback address in host,port form; it
        /// defaults to the sysadmin login, and callers pass other credentials to test the role
        /// checks or a wrong password.
        /// </summary>
        public string ConnectionString(string database, string user = "sa", string password = "Pass1")
        {
            return new SqlConnectionStringBuilder { DataSource = "127.0.0.1," + Port, InitialCatalog = database, UserID = user, Password = password }.ToString();
        }

        public void Dispose()
        {
            // Pooled connections are cleared before the process is killed, so no pooled connection
            // outlives the server.
            SqlConnection.ClearAllPools();
            // Kill throws InvalidOperationException when the process has already exited; that case
            // is ignored so the Process object is still disposed.
            try { process.Kill(); } catch (InvalidOperationException) { }
            process.Dispose();
        }
    }

    /// <summary>
    /// xUnit builds one SqlServerStub for all tests in this class and passes it to each test's
    /// constructor, so the server and its data folder are shared and files written by one test
    /// remain for the next.
    /// </summary>
    public class SqlTests : IClassFixture<SqlServerStub>
    {
        private readonly SqlServerStub sql;

        /// <summary>
        /// Runs once per test, with the same fixture every time.
        /// </summary>
        public SqlTests(SqlServerStub sql)
        {
            this.sql = sql;
            // sessions that an earlier restore killed stay in the client's pool
            SqlConnection.ClearAllPools();
            Blc.Reset();
            // Done in the constructor so every test starts against the same server and login;
            // Backup and Restore are built without a connection string.
            Blc.Settings.UpdateDatabaseConnection("127.0.0.1," + sql.Port, "sa", "Pass1", "sql");
        }

        /// <summary>
        /// Creates a folder under Blc.Dir holding one file named after the folder, with the folder
        /// name as its text: root gives root/root.txt containing root. The restore check later
        /// compares the file text with this name. The returned path ends with a slash.
        /// </summary>
        private string AttachmentFolder(string name)
        {
            string dir = Path.Combine(Blc.Dir, name);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, name + ".txt"), name);
            return dir + "/";
        }

        private void WriteIniApplication(params string[][] rows)
        {
            // Replaces the ini_application table with three nvarchar columns and one row per
            // array; each value is quoted and its backslashes are doubled so Windows paths stay
            // valid JSON.
            sql.Write("belrafen1/ini_application.json", "{\"columns\": [[\"ini_type\", \"nvarchar\"], [\"ini_entry\", \"nvarchar\"], [\"ini_variable\", \"nvarchar\"]], \"rows\": ["
                + string.Join(",", rows.Select(r => "[" + string.Join(",", r.Select(v => "\"" + v.Replace("\\", "\\\\") + "\"")) + "]")) + "]}");
        }

        [Fact]
        public void SqlConverters_ReadEveryTypeAndNulls()
        {
            // One column per SQL type the converters read, then one row of values and one row of
            // nulls; the varbinary value is given as hex text and the decimal as quoted text.
            sql.Write("belrafen1/conv.json", "{\"columns\": [[\"i\", \"int\"], [\"l\", \"bigint\"], [\"s\", \"smallint\"], [\"t\", \"tinyint\"], [\"b\", \"bit\"],"
                + "[\"n\", \"nvarchar\"], [\"c\", \"nchar(1)\"], [\"v\", \"varbinary\"], [\"f\", \"float\"], [\"r\", \"real\"], [\"d\", \"decimal(10,2)\"],"
                + "[\"dt\", \"datetime\"], [\"o\", \"datetimeoffset\"], [\"g\", \"uniqueidentifier\"]], \"rows\": ["
                + "[7, 9000000000, -3, 200, 1, \"日本\", \"x\", \"0a0b0c\", 1.5, 2.25, \"-12.34\", \"2024-02-29T13:45:30\", \"2024-02-29T13:45:30+09:00\", \"6f9619ff-8b86-d011-b42d-00c04fc964ff\"],"
                + "[null, null, null, null, null, null, null, null, null, null, null, null, null, null]]}");
            using (var conn = new SqlConnection(sql.ConnectionString("belrafen1")))
            {
                conn.Open();
                using (var reader = new SqlCommand("SELECT * FROM conv", conn).ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal(7, SqlConverter.GetInt(reader, "i"));
                    Assert.Equal(9000000000L, SqlConverter.GetLong(reader, "l"));
                    Assert.Equal((short)-3, SqlConverter.GetShort(reader, "s"));
                    Assert.Equal((byte)200, SqlConverter.GetByte(reader, "t"));
                    Assert.True(SqlConverter.GetBool(reader, "b"));
                    Assert.Equal("日本", SqlConverter.GetString(reader, "n"));
                    Assert.Equal('x', SqlConverter.GetChar(reader, "c"));
                    // Asking for four bytes from a three-byte value yields the three bytes
                    // followed by a zero; the nullable version below, asked for two, returns only
                    // the first two.
                    Assert.Equal(new byte[] { 10, 11, 12, 0 }, SqlConverter.GetBytes(reader, "v", 4));
                    Assert.Equal(1.5, SqlConverter.GetDouble(reader, "f"));
                    Assert.Equal(2.25f, SqlConverter.GetFloat(reader, "r"));
                    Assert.Equal(-12.34m, SqlConverter.GetDecimal(reader, "d"));
                    Assert.Equal(new DateTime(2024, 2, 29, 13, 45, 30), SqlConverter.GetDateTime(reader, "dt"));
                    Assert.Equal(new DateTimeOffset(2024, 2, 29, 13, 45, 30, TimeSpan.FromHours(9)), SqlConverter.GetDateTimeOffset(reader, "o"));
                    Assert.Equal(new Guid("6f9619ff-8b86-d011-b42d-00c04fc964ff"), SqlConverter.GetGuid(reader, "g"));
                    Assert.Equal(7, SqlNullableConverter.GetInt(reader, "i"));
                    Assert.Equal(new byte?[] { 10, 11 }, SqlNullableConverter.GetBytes(reader, "v", 2));
                    // An unknown column name surfaces the reader's IndexOutOfRangeException
                    // instead of a default value.
                    Assert.Throws<IndexOutOfRangeException>(() => SqlConverter.GetInt(reader, "missing"));

                    // The second row is all nulls: the plain converters fall back to the supplied
                    // default, and the nullable ones return null.
                    Assert.True(reader.Read());
                    Assert.Equal(-1, SqlConverter.GetInt(reader, "i", -1));
                    Assert.Equal("none", SqlConverter.GetString(reader, "n", "none"));
                    Assert.Null(SqlNullableConverter.GetInt(reader, "i"));
                    Assert.Null(SqlNullableConverter.GetDateTime(reader, "dt"));
                    Assert.Null(SqlNullableConverter.GetGuid(reader, "g"));
                    Assert.Null(SqlNullableConverter.GetBool(reader, "b"));
                }
            }
        }

        [Fact]
        public void SettingChecks_DirectoryVersionAndSysAdmin()
        {
            Assert.True(Blc.Settings.ExistDirectory(Blc.Dir));
            Assert.False(Blc.Settings.ExistDirectory(Path.Combine(Blc.Dir, "missing")));
            // A connection with user and password is reported as not using Windows login; with a
            // wrong password the same call throws SqlException.
            Assert.False(Blc.Settings.IsUseWindowsLogin(sql.ConnectionString("master")));
            // For the sysadmin login the check returns an empty string; for the login with no
            // roles and for the one with only dbcreator it returns text naming the login in
            // brackets.
            Assert.Equal(string.Empty, Blc.Settings.HasSysAdminPrincipal(sql.ConnectionString("master"), false));
            Assert.Contains("[reader]", Blc.Settings.HasSysAdminPrincipal(sql.ConnectionString("master", "reader", "Pass2"), false));
            Assert.Contains("[operator]", Blc.Settings.HasSysAdminPrincipal(sql.ConnectionString("master", "operator", "Pass3"), false));
            Assert.Throws<SqlException>(() => Blc.Settings.IsUseWindowsLogin(sql.ConnectionString("master", "sa", "wrong")));
        }

        [Fact]
        public void DatabaseList_FindsBelrafenAndThunderbirdThenHidesThunderbird()
        {
            Backup backup = new Backup();
            DataTable list = backup.GetDatabaseList();
            // Only the three databases named here are listed, in this order, while master and
            // other are left out; the recovery model comes back as text.
            Assert.Equal(new[] { "belrafen1", "belrafen2", "Thunderbird_db" }, list.Rows.Cast<DataRow>().Select(r => (string)r[(int)Backup.DataBaseInfoColIndex.Name]));
            Assert.Equal("SIMPLE", list.Rows[1][(int)Backup.DataBaseInfoColIndex.RecoveryModel]);
            // Filtering drops the third database and keeps the other rows in order; column 1 is
            // read by raw index here.
            Assert.Equal(new[] { "belrafen1", "belrafen2" }, backup.RemoveThunderbirdDatabaseInfo(list).Rows.Cast<DataRow>().Select(r => (string)r[1]));
        }

        [Fact]
        public void BackupDataBase_FullLogAndIndexThenFailureForMissingFolder()
        {
            // With both flags set, the run yields exactly one string: the completion title and
            // message joined by a bar.
            var seen = Ui.Run(() => new Backup().BackupDataBase("belrafen1", true, true, "手動"));
            Assert.Equal("データベースのバックアップ|データベースのバックアップが完了しました。", seen.Single());
            DataRow row = Blc.History().Rows[0];
            string bak = (string)row[(int)XmlHistoryColIndex.BackupFilePath];
            string trn = (string)row[(int)XmlHistoryColIndex.LogFilePath];
            // The first history row holds a .bak path ending in _0 and a .trn path, and both files
            // exist.
            Assert.EndsWith("_0.bak", bak);
            Assert.EndsWith(".trn", trn);
            Assert.True(File.Exists(bak) && File.Exists(trn));
            // ExistsRestoreFiles is true for the written file and false for a path that does not
            // exist.
            Assert.True(new Restore().ExistsRestoreFiles(BackupType.Database, bak));
            Assert.False(new Restore().ExistsRestoreFiles(BackupType.Database, bak + ".none"));

            // Pointing the backup folder at a directory that does not exist makes the next backup
            // fail. The failure string comes first, an ExceptionForm entry also appears, and a
            // second history row is still written.
            Blc.Settings.UpdateBackupPath(Path.Combine(Blc.Dir, "missing"), "", "");
            seen = Ui.Run(() => new Backup().BackupDataBase("belrafen1", false, false, "失敗"));
            Assert.Equal("データベースのバックアップ|データベースのバックアップに失敗しました。", seen.First());
            Assert.Contains(seen, s => s.StartsWith("ExceptionForm|"));
            row = Blc.History().Rows[1];
            // Raw indexes 4, 5 and 7 of the failed row hold the comment passed in, an empty string
            // and the text False.
            Assert.Equal(new object[] { "失敗", "", "False" }, new[] { row[4], row[5], row[7] });

            // Deleting the earlier .bak returns true and removes the file.
            Assert.True(new Backup().DeleteDatabaseBackupFile(bak));
            Assert.False(File.Exists(bak));
        }

        [Fact]
        public void BackupDataBaseBySchedule_RecordsRunAndHistory()
        {
            Backup backup = new Backup();
            // The schedule saved with -1 is read back as row 0; the scheduled run below passes
            // that index and updates that row's LastExecutionTime.
            backup.SaveSchedule(-1, BackupType.Database, "belrafen2", false, false, "", "定期", Interval.Day, DateTime.Now, "", "", 0, DateTime.Now, DateTime.Now);
            DateTime now = new DateTime(2024, 7, 1, 2, 0, 0);
            // The run stores the given time in the schedule as DateTime.ToString text and records
            // a history row with source Schedule and result True.
            backup.BackupDataBaseBySchedule(0, "belrafen2", false, true, "定期", now);
            DataRow row = Blc.History().Rows[0];
            Assert.Equal(new object[] { "Database", "belrafen2", "Schedule", "True" }, new[] { row[0], row[1], row[2], row[7] });
            Assert.True(File.Exists((string)row[(int)XmlHistoryColIndex.BackupFilePath]));
            Assert.Equal(now.ToString(), backup.ReadScheduleInfo().Tables[0].Rows[0][(int)XmlScheduleColIndex.LastExecutionTime]);

            // a log backup of a database in SIMPLE recovery is refused, and the run is recorded as failed
            backup.BackupDataBaseBySchedule(0, "belrafen2", true, false, "定期", now.AddDays(1));
            Assert.Equal("False", Blc.History().Rows[1][(int)XmlHistoryColIndex.Result]);
        }

        [Fact]
        public void AttachmentPaths_BackupAndRestoreAttachmentFiles()
        {
            string root = AttachmentFolder("root"), download = AttachmentFolder("download");
            // The temporary-file entry points at a vs1 subfolder of the default temp folder; the
            // vs-specific lookup below returns this same path under the key temp_vs1.
            string temp = Path.Combine(Blc.Settings.GetDefaultTempFolderPath(), "vs1");
            // Four entries: two existing folders, one path that does not exist, and the temp
            // folder.
            WriteIniApplication(new[] { "A", "ROOTDIR", root }, new[] { "B", "DOWNLOADDIR", download }, new[] { "C", "OTHERDIR", "/nowhere" },
                new[] { "T", "STEMPFILEPATH", temp });
            Backup backup = new Backup();
            var all = backup.GetAttachmentPathDic("belrafen1");
            // Keys are the ini type and entry joined by an underscore, and the OTHERDIR row is not
            // among them.
            Assert.Equal(new[] { "A_ROOTDIR", "B_DOWNLOADDIR", "T_STEMPFILEPATH" }, all.Keys.OrderBy(k => k));
            var forVs = backup.GetAttachmentPathDic("belrafen1", "vs1", true);
            // With a vs name and true, the STEMPFILEPATH key is replaced by temp_ followed by the
            // vs name.
            Assert.Equal(new[] { "A_ROOTDIR", "B_DOWNLOADDIR", "temp_vs1" }, forVs.Keys.OrderBy(k => k));
            Assert.Equal(temp, forVs["temp_vs1"]);

            var seen = Ui.Run(() => backup.BackupAttachementFiles("belrafen1", "vs1", "添付"));
            Assert.Equal("添付ファイルのバックアップ|添付ファイルのバックアップが完了しました。", seen.Single());
            string zip = (string)Blc.History().Rows[0][(int)XmlHistoryColIndex.BackupFilePath];
            // Entries are laid out as key/file name, one per source file, including cache.tmp
            // under the temp key.
            Assert.Equal(new[] { "A_ROOTDIR/root.txt", "B_DOWNLOADDIR/download.txt", "temp_vs1/cache.tmp" }, Ui.Entries(zip));

            // One source file is changed and another deleted, so the restore must rewrite an
            // existing file and recreate a missing one from the zip.
            File.WriteAllText(Path.Combine(root, "root.txt"), "changed");
            File.Delete(Path.Combine(Blc.Install, "belrafen", "temp", "vs1", "cache.tmp"));
            seen = Ui.Run(() => new Restore().RestoreAttachmentFiles("belrafen1", zip));
            Assert.Equal("添付ファイルの復元|添付ファイルの復元が完了しました。", seen.Single());
            Assert.Equal("root", File.ReadAllText(Path.Combine(root, "root.txt")));
            Assert.Equal("temp", File.ReadAllText(Path.Combine(Blc.Install, "belrafen", "temp", "vs1", "cache.tmp")));

            backup.SaveSchedule(-1, BackupType.AttachmentFile, "belrafen1", false, false, "vs1", "定期", Interval.Day, DateTime.Now, "", "", 0, DateTime.Now, DateTime.Now);
            backup.BackupAttachementFilesBySchedule(0, "belrafen1", "vs1", "定期", new DateTime(2024, 8, 1));
            DataRow row = Blc.History().Rows[1];
            Assert.Equal(new object[] { "AttachmentFile", "belrafen1", "Schedule", "True" }, new[] { row[0], row[1], row[2], row[7] });
            // The scheduled attachment backup writes a second history row whose zip holds the same
            // entries as the manual one.
            Assert.Equal(Ui.Entries(zip), Ui.Entries((string)row[(int)XmlHistoryColIndex.BackupFilePath]));

            // Once ROOTDIR names a folder that does not exist, the overload taking a bool throws
            // DirectoryNotFoundException instead of leaving the entry out.
            WriteIniApplication(new[] { "A", "ROOTDIR", Path.Combine(Blc.Dir, "gone") });
            Assert.Throws<DirectoryNotFoundException>(() => backup.GetAttachmentPathDic("belrafen1", true));
        }

        [Fact]
        public void RestoreDatabase_KillsSessionsAndRestores()
        {
            Ui.Run(() => new Backup().BackupDataBase("belrafen1", false, false, ""));
            string bak = (string)Blc.History().Rows[0][(int)XmlHistoryColIndex.BackupFilePath];
            // Overwriting users after the backup lets the check below tell restored data apart:
            // the table now holds 99, and after the restore its first value is 1 again.
            sql.Write("belrafen1/users.json", "{\"columns\": [[\"id\", \"int\"]], \"rows\": [[99]]}");
            // Pooling is off so this connection is its own session, opened before the restore
            // starts and still held while it runs.
            using (var holder = new SqlConnection(sql.ConnectionString("belrafen1") + ";Pooling=false"))
            {
                holder.Open();
                var seen = Ui.Run(() => new Restore().RestoreDatabase("belrafen1", bak));
                Assert.Equal("データベースの復元|データベースの復元が完了しました。", seen.Single());
                // The held session fails after the restore, so the restore ended it.
                Assert.ThrowsAny<Exception>(() => new SqlCommand("SELECT * FROM users", holder).ExecuteScalar());
            }
            // A new unpooled connection opens a fresh session instead of taking one the restore
            // ended.
            using (var conn = new SqlConnection(sql.ConnectionString("belrafen1") + ";Pooling=false"))
            {
                conn.Open();
                Assert.Equal(1, new SqlCommand("SELECT * FROM users", conn).ExecuteScalar());
            }
            // Restoring from a path that does not exist puts the failure message first.
            var failed = Ui.Run(() => new Restore().RestoreDatabase("belrafen1", bak + ".none"));
            Assert.Equal("データベースの復元|データベースの復元に失敗しました。", failed.First());
        }
    }
}
