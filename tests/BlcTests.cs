/*
 * Exercises the maintenance library's settings, backup, restore, schedule and history code against
 * a fresh temporary layout built before each test. Blc.Reset writes a private copy of the server
 * config, an install folder holding one virtual-server temp folder, the install-path registry
 * value, one backup folder and a history limit of two, and puts a stubs folder first on PATH; the
 * BlcTests constructor calls it, and xUnit makes one instance per test. Ui.Run presses the message
 * boxes the library opens, SmtpSink runs a Python aiosmtpd process whose output shows the mail it
 * got, and Blc.History reads the history table back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using belrafen.BLC;
using belrafen.BLC.DataMaintenance;
using Col = belrafen.BLC.SystemSettingHelper.XmlConfigColIndex;

namespace belrafen.Tests
{
    /// <summary>Lays out what the maintenance program would find on its machine: settings, install folder, stand-ins.</summary>
    public static class Blc
    {
        /// <summary>
        /// Bin is the test assembly's folder; Repo climbs four levels from it, and Repo's stubs
        /// folder is what Reset puts on PATH.
        /// </summary>
        public static readonly string Bin = Path.GetDirectoryName(typeof(Blc).Assembly.Location);
        public static readonly string Repo = Path.GetFullPath(Path.Combine(Bin, "..", "..", "..", ".."));
        /// <summary>
        /// Every read returns SystemSettingHelper.GetInstance, so all tests share one helper whose
        /// file paths Reset repoints each time.
        /// </summary>
        public static SystemSettingHelper Settings { get { return SystemSettingHelper.GetInstance; } }
        /// <summary>
        /// Dir and Install are replaced on each Reset, so tests build their paths from them rather
        /// than from fixed locations.
        /// </summary>
        public static string Dir;
        public static string Install;

        public static void Reset()
        {
            Dir = Ui.TempDir();
            // The send-mail file is only pointed at, never created, so the address list starts
            // empty in every test.
            Settings.ConfigFilePath = Path.Combine(Dir, "Config", "belrafenServerConfig.xml");
            Settings.SendMailPath = Path.Combine(Dir, "Config", "belrafenSendMailAddress.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(Settings.ConfigFilePath));
            // Dir is brand new, so the copy of the template config never meets an existing target.
            File.Copy(Path.Combine(Bin, "Config", "belrafenServerConfig.xml"), Settings.ConfigFilePath);
            // The program's own xml folder beside the executable holds the history and schedule
            // files; deleting it starts each test with neither.
            string xml = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "xml");
            if (Directory.Exists(xml)) { Directory.Delete(xml, true); }

            Install = Path.Combine(Dir, "BELRAFEN");
            // The temp/vs1 folder is what GetVirtualServerNames reports as "vs1", and its
            // cache.tmp must stay out of program backups.
            Directory.CreateDirectory(Path.Combine(Install, "belrafen", "temp", "vs1"));
            // The "v1" content is what the restore test expects to see again after changing the
            // file.
            File.WriteAllText(Path.Combine(Install, "index.cfm"), "v1");
            File.WriteAllText(Path.Combine(Install, "belrafen", "temp", "vs1", "cache.tmp"), "temp");
            // RegInstallDir is the value GetBelrafenInstallPath returns; one test deletes the
            // whole key to see the empty results.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\VELDETO\BELRAFEN"))
            {
                key.SetValue("RegInstallDir", Install);
            }
            // With the version key gone, GetColdFusionVersion returns 0 unless a test lays the key
            // out itself.
            RemoveAdobeKey();
            Directory.CreateDirectory(Path.Combine(Dir, "backup"));
            Settings.UpdateBackupPath(Path.Combine(Dir, "backup"), Path.Combine(Dir, "backup"), Path.Combine(Dir, "backup"));
            // A limit of two per kind is what lets the scheduled test see the oldest of three runs
            // pruned.
            Settings.UpdateMaxHistoryCount("2", "2", "2");

            string stubs = Path.Combine(Repo, "stubs");
            string path = Environment.GetEnvironmentVariable("PATH");
            // ":" is the Unix PATH separator; the StartsWith check stops the folder being
            // prepended again, since the environment belongs to the process and Reset runs before
            // every test.
            if (!path.StartsWith(stubs)) { Environment.SetEnvironmentVariable("PATH", stubs + ":" + path); }
            // Names the JSON file the schedule tests read back to see which tasks were registered.
            Environment.SetEnvironmentVariable("SCHTASKS_STUB_FILE", Path.Combine(Dir, "schtasks.json"));
        }

        public static void RemoveAdobeKey()
        {
            // Mono stores each registry key as a folder under /etc/mono/registry, so deleting the
            // folder recursively drops the key and all its subkeys.
            if (Directory.Exists(AdobeKey)) { Directory.Delete(AdobeKey, true); }
        }

        public const string AdobeKey = "/etc/mono/registry/LocalMachine/software/adobe";

        public static int FreePort()
        {
            // Port 0 lets the system choose an unused loopback port; the listener is stopped at
            // once and only the number is kept.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Waits up to ten seconds for a stand-in to listen on the port.</summary>
        public static void WaitForPort(int port)
        {
            // One hundred attempts 100 ms apart make the ten seconds; if nothing is listening by
            // then the method returns without throwing.
            for (int i = 0; i < 100; i++)
            {
                // A connection that opens proves the server is listening, and it is closed
                // straight away.
                try { using (new TcpClient("127.0.0.1", port)) { return; } }
                catch (SocketException) { Thread.Sleep(100); }
            }
        }

        public static DataTable History()
        {
            // A new Backup is used on each call, so the table reflects whatever the history file
            // holds at that moment.
            return new Backup().ReadBackupHistory().Tables[0];
        }
    }

    /// <summary>Debian's aiosmtpd as the mail sink; what it prints is what it received.</summary>
    public sealed class SmtpSink : IDisposable
    {
        private readonly Process process;
        private readonly StringBuilder output = new StringBuilder();
        /// <summary>
        /// The port is chosen by the field initializer, before the constructor body starts the
        /// process on it.
        /// </summary>
        public readonly int Port = Blc.FreePort();

        public SmtpSink()
        {
            // "-u" keeps Python's output unbuffered so each line reaches the handler as soon as it
            // is printed; "-l" binds the server to loopback on Port.
            var info = new ProcessStartInfo("/usr/bin/python3", "-u -m aiosmtpd -n -l 127.0.0.1:" + Port)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            process = Process.Start(info);
            // The handler runs on another thread, so appends lock the buffer that Received reads.
            process.OutputDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); } };
            process.BeginOutputReadLine();
            // Returns once the server accepts connections, so the first mail is not sent before it
            // listens.
            Blc.WaitForPort(Port);
        }

        public string Received(string expected)
        {
            // Polls up to 50 times, 100 ms apart (about five seconds), for the expected text, then
            // returns the whole output whether or not it appeared, so the caller's asserts show
            // what arrived.
            for (int i = 0; i < 50; i++)
            {
                lock (output) { if (output.ToString().Contains(expected)) { break; } }
                Thread.Sleep(100);
            }
            lock (output) { return output.ToString(); }
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the process has already exited; that case
            // is ignored so the Process object is still disposed.
            try { process.Kill(); } catch (InvalidOperationException) { }
            process.Dispose();
        }
    }

    public class BlcTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so Reset runs before each one.
        /// </summary>
        public BlcTests() { Blc.Reset(); }

        [Fact]
        public void Settings_UpdateReadAndConnectionString()
        {
            // The copied template counts as not configured until a database connection is written.
            Assert.False(Blc.Settings.IsSystemConfigured());
            string file = Blc.Settings.ConfigFilePath;
            // Inserts an XML comment before SqlServerHost so the updates below work on a file that
            // also holds non-element nodes.
            File.WriteAllText(file, File.ReadAllText(file).Replace("<SqlServerHost>", "<!-- SQL Server -->\n  <SqlServerHost>"));
            Blc.Settings.UpdateDatabaseConnection("127.0.0.1,14330", "sa", "p@ss", "sql");
            Assert.True(Blc.Settings.IsSystemConfigured());
            Blc.Settings.UpdateMailServer("127.0.0.1", "25", "", "", "from@example.com", "False");
            DataTable config = Blc.Settings.GetSystemConfig();
            // The single row of GetSystemConfig is indexed by XmlConfigColIndex, the same enum
            // GetSystemSettingValue takes; the password reads back in plain form.
            Assert.Equal("p@ss", config.Rows[0][(int)Col.SqlServerPassword]);
            Assert.Equal("from@example.com", Blc.Settings.GetSystemSettingValue(Col.MailSourceAddress));
            Assert.Equal("2", Blc.Settings.GetSystemSettingValue(Col.MaxHistoryCountFile));
            // The ternary yields "p@ss" only when the plain password occurs in the file text, so
            // the assert fails exactly in that case.
            Assert.NotEqual("p@ss", File.ReadAllText(Blc.Settings.ConfigFilePath).Contains("p@ss") ? "p@ss" : "");
            // Parsing the string back with the library's builder checks each part regardless of
            // how the text is ordered.
            var builder = new System.Data.SqlClient.SqlConnectionStringBuilder(Blc.Settings.CreateConnectionString("belrafen1", 30));
            Assert.Equal("127.0.0.1,14330", builder.DataSource);
            Assert.Equal("sa", builder.UserID);
            Assert.Equal("p@ss", builder.Password);
            Assert.Equal("belrafen1", builder.InitialCatalog);
            Assert.Equal(30, builder.ConnectTimeout);

            Blc.Settings.UpdateDatabaseConnection("host", "", "", "windows");
            // With "windows", the connection string uses integrated security instead of a user and
            // password.
            Assert.True(new System.Data.SqlClient.SqlConnectionStringBuilder(Blc.Settings.CreateConnectionString("m", 15)).IntegratedSecurity);

            config = Blc.Settings.GetSystemConfig();
            config.Rows[0][(int)Col.MailPassword] = "mail-pass";
            // A whole edited row is written back; the next UpdateBackupPath must keep the mail
            // password set this way.
            Blc.Settings.WriteSystemConfig(config);
            Blc.Settings.UpdateBackupPath("db", "program", "file");
            Assert.Equal("mail-pass", Blc.Settings.GetSystemSettingValue(Col.MailPassword));
            Assert.Equal("program", Blc.Settings.GetSystemSettingValue(Col.BackupPathProgram));
            var doc = new System.Xml.XmlDocument();
            doc.Load(file);
            Assert.Equal("configuration", doc.DocumentElement.Name);
            // The root's element children must be exactly the enum names in enum order; OfType
            // skips the inserted comment node.
            Assert.Equal(Enum.GetNames(typeof(Col)), doc.DocumentElement.ChildNodes.OfType<System.Xml.XmlElement>().Select(e => e.Name));

            File.Delete(Blc.Settings.ConfigFilePath);
            // Without the file the system counts as not configured and CreateConnectionString
            // returns empty rather than throwing.
            Assert.False(Blc.Settings.IsSystemConfigured());
            Assert.Equal(string.Empty, Blc.Settings.CreateConnectionString("m", 15));
        }

        [Fact]
        public void Settings_SendMailAddresses()
        {
            Assert.Equal(0, Blc.Settings.ReadSendMailAddress().Tables[0].Rows.Count);
            Blc.Settings.UpdateMailSendAddress(new List<string> { "a@example.com", "b@example.com" });
            DataTable table = Blc.Settings.ReadSendMailAddress().Tables[0];
            Assert.Equal(new[] { "a@example.com", "b@example.com" }, table.Rows.Cast<DataRow>().Select(r => (string)r[(int)XmlSendMailAddressColIndex.MailAddress]));
            // A repeated address makes the DataTable throw ConstraintException, so the address
            // column carries a unique constraint.
            Assert.Throws<ConstraintException>(() => Blc.Settings.UpdateMailSendAddress(new List<string> { "a@example.com", "a@example.com" }));
        }

        [Fact]
        public void Environment_InstallPathTempFolderAndColdFusionVersion()
        {
            Assert.Equal(Blc.Install, Blc.Settings.GetBelrafenInstallPath());
            // The expected path joins belrafen\temp with a backslash, so the helper must return
            // that exact text.
            Assert.Equal(Path.Combine(Blc.Install, @"belrafen\temp"), Blc.Settings.GetDefaultTempFolderPath());
            // One virtual-server name per folder under the temp folder; Reset made only vs1.
            Assert.Equal(new[] { "vs1" }, new Backup().GetVirtualServerNames());
            Assert.Equal(0, Blc.Settings.GetColdFusionVersion());
            try
            {
                // Mono's registry keeps its key names in lower case on disk, where Windows keeps
                // the installer's case, so the version key is laid out as Mono's folder directly.
                Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Adobe\Install Data").Close();
                // The folder name ends in the major version, and that number is what the helper
                // returns.
                Directory.CreateDirectory(Blc.AdobeKey + "/install data/Adobe ColdFusion 11");
                Assert.Equal(11, Blc.Settings.GetColdFusionVersion());
            }
            finally
            {
                // Removed in finally so a failing assert still leaves later tests with version 0.
                Blc.RemoveAdobeKey();
            }
            // Passing false means no exception if the key is already gone.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\VELDETO\BELRAFEN", false);
            Assert.Equal(string.Empty, Blc.Settings.GetDefaultTempFolderPath());
            // Without an install path the result is one empty name, not an empty array.
            Assert.Equal(new[] { "" }, new Backup().GetVirtualServerNames());
        }

        [Fact]
        public void BackupProgramFiles_ZipsInstallFolderAndWritesHistory()
        {
            // The tool folder holds an .xml and an .exe; only the .exe appears in the zip below,
            // and the temp cache.tmp does not.
            Directory.CreateDirectory(Path.Combine(Blc.Install, @"belrafen\include\exe\MaintenanceTool"));
            File.WriteAllText(Path.Combine(Blc.Install, @"belrafen\include\exe\MaintenanceTool\tool.xml"), "x");
            File.WriteAllText(Path.Combine(Blc.Install, @"belrafen\include\exe\MaintenanceTool\tool.exe"), "x");
            // Ui.Run presses OK on every message box and returns "title|text" entries; Single
            // requires exactly one box.
            var seen = Ui.Run(() => new Backup().BackupProgramFiles("手動"));
            Assert.Equal("プログラムファイルのバックアップ|プログラムファイルのバックアップが完了しました。", seen.Single());
            DataRow row = Blc.History().Rows.Cast<DataRow>().Single();
            // Columns 0, 1, 2, 4, 6 and 7 hold the type, the empty database, the Instancy
            // execution type, the comment, the empty log and the success flag.
            Assert.Equal(new object[] { "ProgramFile", "", "Instancy", "手動", "", "True" },
                new[] { row[0], row[1], row[2], row[4], row[6], row[7] });
            string zip = (string)row[(int)XmlHistoryColIndex.BackupFilePath];
            // Entry names start with the install folder's own name, BELRAFEN.
            Assert.Equal(new[] { "BELRAFEN/belrafen/include/exe/MaintenanceTool/tool.exe", "BELRAFEN/index.cfm" }, Ui.Entries(zip));
            // The zip just written must be accepted as restorable for the ProgramFile type.
            Assert.True(new Restore().ExistsRestoreFiles(BackupType.ProgramFile, zip));

            // a missing backup folder ends in the failure message and a failed history row
            Blc.Settings.UpdateBackupPath("", Path.Combine(Blc.Dir, "missing"), "");
            seen = Ui.Run(() => new Backup().BackupProgramFiles("失敗"));
            Assert.Equal("プログラムファイルのバックアップ|プログラムファイルのバックアップに失敗しました。", seen.First());
            // Besides the failure message an ExceptionForm appears, which Ui.Run records and
            // closes.
            Assert.Contains(seen, s => s.StartsWith("ExceptionForm|"));
            // With a limit of two, the successful row stays at index 0 and the failed run is row
            // 1.
            row = Blc.History().Rows[1];
            // The failed row keeps its comment, leaves column 5 empty and records "False".
            Assert.Equal(new object[] { "失敗", "", "False" }, new[] { row[4], row[5], row[7] });
        }

        [Fact]
        public void RestoreProgramFiles_RestoresChangedFilesWithoutColdFusion()
        {
            Ui.Run(() => new Backup().BackupProgramFiles(""));
            string zip = (string)Blc.History().Rows[0][(int)XmlHistoryColIndex.BackupFilePath];
            // Changing the file after the backup gives the restore something to put back.
            File.WriteAllText(Path.Combine(Blc.Install, "index.cfm"), "changed");
            var seen = Ui.Run(() => new Restore().RestoreProgramFiles(zip));
            Assert.Equal("プログラムファイルの復元|プログラムファイルの復元が完了しました。", seen.Single());
            Assert.Equal("v1", File.ReadAllText(Path.Combine(Blc.Install, "index.cfm")));
            // A path with no file behind it gives false rather than an exception.
            Assert.False(new Restore().ExistsRestoreFiles(BackupType.ProgramFile, zip + ".none"));
        }

        /// <summary>Cuts the program's xml file short; the call must fail and leave the file as it is.</summary>
        private static void AssertUnreadableFileKept(string name, Action call)
        {
            // Points at the file of that name in the xml folder beside the executable.
            string path = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "xml", name);
            string whole = File.ReadAllText(path);
            // Keeps the first half, so a 400-character file becomes its first 200 characters,
            // which no longer parse.
            File.WriteAllText(path, whole.Substring(0, whole.Length / 2));
            Assert.ThrowsAny<Exception>(call);
            // The file must still hold exactly the cut text, proving the failing call did not
            // write a fresh file over it.
            Assert.Equal(whole.Substring(0, whole.Length / 2), File.ReadAllText(path));
            // Puts the full content back so the rest of the test reads a valid file.
            File.WriteAllText(path, whole);
        }

        private static void SaveDailySchedule(Backup backup, int id, BackupType type, string database)
        {
            // A daily run at 03:30 on vs1; id -1 adds a schedule, as the single row after the
            // later call with id 0 shows.
            backup.SaveSchedule(id, type, database, true, false, "vs1", "毎日", Interval.Day, new DateTime(2000, 1, 1, 3, 30, 0),
                "", "", 0, new DateTime(2000, 1, 1, 0, 0, 0), new DateTime(2000, 1, 1, 0, 0, 0));
        }

        [Fact]
        public void Schedules_SaveReadDescribeAndDeleteTasks()
        {
            Backup backup = new Backup();
            SaveDailySchedule(backup, -1, BackupType.Database, "belrafen1");
            // SaveSchedule registers tasks through the schtasks found on PATH, which writes them
            // to the JSON file named by SCHTASKS_STUB_FILE.
            string tasks = File.ReadAllText(Path.Combine(Blc.Dir, "schtasks.json"));
            Assert.Contains(Backup.BELRAFEN_TASK_SCHEDULE, tasks);
            Assert.Contains(Backup.BELRAFEN_REPEAT_SCHEDULE, tasks);
            // The runs list must begin with a string entry, so at least one run command was
            // recorded.
            Assert.Contains("\"runs\": [\n   \"", tasks);
            // The registered command is belrafen.Scheduler.exe in the executable's folder.
            Assert.Contains("\"run\": \"" + Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "belrafen.Scheduler.exe") + "\"", tasks);

            // Id 0 overwrites the first schedule: weekly on Monday and Friday at 04:05, with the
            // second flag set, which the content text shows as the index rebuild.
            backup.SaveSchedule(0, BackupType.Database, "belrafen2", false, true, "", "c", Interval.Week, new DateTime(2000, 1, 1, 4, 5, 0),
                "Monday,Friday", "", 0, DateTime.Now, DateTime.Now);
            DataTable schedule = backup.ReadScheduleInfo().Tables[0];
            Assert.Equal(1, schedule.Rows.Count);
            // a schedule file that cannot be read is not replaced by an empty schedule
            AssertUnreadableFileKept(Backup.BACKUP_SCHEDULE_FILE_NAME, () => SaveDailySchedule(backup, -1, BackupType.ProgramFile, ""));
            DataRow row = schedule.Rows[0];
            // Weekday names map to short day names joined by commas, with hours and minutes
            // zero-padded.
            Assert.Equal("毎週 月,金 曜日の04時05分 に実行", backup.GetScheduleContent(row));
            Assert.Equal("「belrafen2」データベース(インデックス再構築)", backup.GetBackupContent(row));

            // Editing the in-memory row tests the description of each interval type without saving
            // anything.
            row[(int)XmlScheduleColIndex.IntervalType] = "Hour";
            row[(int)XmlScheduleColIndex.StartTime] = "09:00";
            row[(int)XmlScheduleColIndex.FinishTime] = "18:00";
            row[(int)XmlScheduleColIndex.IntervalHour] = "3";
            // The hourly form uses the start time, the finish time and IntervalHour.
            Assert.Equal("09時00分～18時00分までの間、3時間毎に実行", backup.GetScheduleContent(row));
            row[(int)XmlScheduleColIndex.IntervalType] = "Day";
            Assert.Equal("毎日 04時05分 に実行", backup.GetScheduleContent(row));
            row[(int)XmlScheduleColIndex.IntervalType] = "Month";
            // Days "99" selects the month-end wording in place of a day number.
            row[(int)XmlScheduleColIndex.Days] = "99";
            Assert.Equal("毎月 月末 04時05分 に実行", backup.GetScheduleContent(row));
            row[(int)XmlScheduleColIndex.Log] = "True";
            // Setting Log adds the log backup ahead of the index rebuild.
            Assert.Equal("「belrafen2」データベース(ログバックアップ, インデックス再構築)", backup.GetBackupContent(row));
            row[(int)XmlScheduleColIndex.Action] = "ProgramFile";
            // For ProgramFile the database name is left out of the text.
            Assert.Equal("ManageOZOプログラムフォルダ", backup.GetBackupContent(row));
            row[(int)XmlScheduleColIndex.Action] = "AttachmentFile";
            // AttachmentFile names the database and a virtual server; this row's server column is
            // empty, so its quotes are empty.
            Assert.Equal("「belrafen2」データベース・「」バーチャルサーバーのアプリ毎に設定された添付ファイル保存先", backup.GetBackupContent(row));
            // The dictionary is keyed by English DayOfWeek names.
            Assert.Equal("土", backup.CreateDayOfWeekDictionary()["Saturday"]);

            backup.DeleteScheduleTask();
            // DeleteScheduleTask removes the registered task from the JSON file again.
            Assert.DoesNotContain(Backup.BELRAFEN_TASK_SCHEDULE, File.ReadAllText(Path.Combine(Blc.Dir, "schtasks.json")));
        }

        [Fact]
        public void History_WriteReadDeleteAndPaths()
        {
            Backup backup = new Backup();
            string file = Path.Combine(Blc.Dir, "old.zip");
            File.WriteAllText(file, "x");
            // Both rows point at the same existing file as their backup path.
            backup.WriteBackupHistory(BackupType.ProgramFile, "", ExecutionType.Instancy, new DateTime(2024, 1, 2, 3, 4, 5), "c", file, "", true);
            backup.WriteBackupHistory(BackupType.ProgramFile, "", ExecutionType.Instancy, new DateTime(2024, 1, 3), "d", file, "log", false);
            DataTable history = backup.ReadBackupHistory().Tables[0];
            // Execution time is stored as yyyy/MM/dd HH:mm:ss.
            Assert.Equal("2024/01/02 03:04:05", history.Rows[0][(int)XmlHistoryColIndex.Executiontime]);
            // The failed row has empty columns 5 and 6 even though a path and "log" were passed,
            // and "False" in column 7.
            Assert.Equal(new object[] { "", "", "False" }, new[] { history.Rows[1][5], history.Rows[1][6], history.Rows[1][7] });
            AssertUnreadableFileKept(Backup.BACKUP_HISOTRY_FILE_NAME, () => backup.WriteBackupHistory(BackupType.ProgramFile, "", ExecutionType.Instancy, DateTime.Now, "e", file, "", true));
            Assert.True(backup.DeleteBackupFile(file));
            Assert.False(File.Exists(file));
            // Deleting a file that is already gone still returns true.
            Assert.True(backup.DeleteBackupFile(file));
            Assert.Equal(Path.Combine(Blc.Dir, "backup"), backup.GetSavePath(Col.BackupPathFile));
            // MailUser is not a backup-path column, so GetSavePath returns an empty string.
            Assert.Equal(string.Empty, backup.GetSavePath(Col.MailUser));
            Assert.Equal("添付ファイル", backup.GetBackupTypeDic()["AttachmentFile"]);
        }

        [Fact]
        public void BackupProgramFilesBySchedule_PrunesHistoryAndMailsResult()
        {
            using (SmtpSink sink = new SmtpSink())
            {
                // The mail server is the sink's port with empty user and password.
                Blc.Settings.UpdateMailServer("127.0.0.1", sink.Port.ToString(), "", "", "from@example.com", "False");
                Blc.Settings.UpdateMailSendAddress(new List<string> { "admin@example.com" });
                Backup backup = new Backup();
                SaveDailySchedule(backup, -1, BackupType.ProgramFile, "");
                Directory.CreateDirectory(Path.Combine(Blc.Install, @"belrafen\include\exe\MaintenanceTool"));
                // settings.xml in the tool folder must stay out of the zip, as the entry check
                // below shows.
                File.WriteAllText(Path.Combine(Blc.Install, @"belrafen\include\exe\MaintenanceTool\settings.xml"), "x");
                DateTime start = new DateTime(2024, 5, 1, 3, 30, 0);
                var zips = new List<string>();
                // Three runs one day apart; with the limit of two, the third run prunes the first
                // history row and its zip.
                for (int i = 0; i < 3; i++)
                {
                    backup.BackupProgramFilesBySchedule(0, "定期" + i, start.AddDays(i));
                    // After each run the last history row belongs to that run, so its zip path is
                    // collected.
                    zips.Add((string)Blc.History().Rows.Cast<DataRow>().Last()[(int)XmlHistoryColIndex.BackupFilePath]);
                }
                DataTable history = Blc.History();
                Assert.Equal(new[] { "定期1", "定期2" }, history.Rows.Cast<DataRow>().Select(r => (string)r[(int)XmlHistoryColIndex.Comment]));
                Assert.False(File.Exists(zips[0]));
                Assert.True(File.Exists(zips[2]));
                Assert.Equal(new[] { "BELRAFEN/index.cfm" }, Ui.Entries(zips[2]));
                DataRow schedule = backup.ReadScheduleInfo().Tables[0].Rows[0];
                Assert.Equal("False", schedule[(int)XmlScheduleColIndex.ActionFlag]);
                // LastExecutionTime holds the third run's time in DateTime.ToString's default
                // format.
                Assert.Equal(start.AddDays(2).ToString(), schedule[(int)XmlScheduleColIndex.LastExecutionTime]);
                // Waits for the recipient to appear in the sink's output before checking the mail.
                string mail = sink.Received("admin@example.com");
                Assert.Contains("admin@example.com", mail);
                Assert.Contains("from@example.com", mail);
                // ToUpper makes the charset check independent of the header's letter case.
                Assert.Contains("ISO-2022-JP", mail.ToUpper());
            }
        }
    }
}
