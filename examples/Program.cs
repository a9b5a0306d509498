using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using belrafen.BLC;
using belrafen.BLC.DataMaintenance;

namespace belrafen.Example
{
    /// <summary>
    /// Backs up the program folder (RegInstallDir) into a backup folder, as the maintenance program
    /// does, and prints the backup history.
    /// Usage: belrafen.Example.exe COMMENT [BACKUP_FOLDER]
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            string comment = args.Length > 0 ? args[0] : "example";
            string backupFolder = Path.GetFullPath(args.Length > 1 ? args[1] : "backup");
            Directory.CreateDirectory(backupFolder);

            SystemSettingHelper settings = SystemSettingHelper.GetInstance;
            if (string.IsNullOrEmpty(settings.GetBelrafenInstallPath()))
            {
                Console.Error.WriteLine(@"Set RegInstallDir under HKLM\SOFTWARE\VELDETO\BELRAFEN first (see README).");
                return 1;
            }
            settings.UpdateBackupPath(backupFolder, backupFolder, backupFolder);

            // Nobody is there to press OK under Xvfb: the message that ends the backup is printed
            // and closed after a second on screen.
            Timer answer = new Timer { Interval = 1000 };
            answer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    Console.WriteLine("[{0}] closed", form.Text);
                    form.Close();
                }
            };
            answer.Start();

            Backup backup = new Backup();
            backup.BackupProgramFiles(comment);
            answer.Stop();

            foreach (DataRow row in backup.ReadBackupHistory().Tables[0].Rows)
            {
                Console.WriteLine(string.Join(" | ", row.ItemArray));
            }
            return 0;
        }
    }
}
