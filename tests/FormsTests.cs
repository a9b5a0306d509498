/*
 * Tests the forms library's message boxes, exception dialog, progress dialog and zip and extract
 * dialogs by showing them for real. Ui.Run starts a 100 ms WinForms timer and then calls the
 * action; the modal loops of ShowDialog keep pumping messages, so each tick sees the open forms,
 * records every message box as "title|text" and presses a chosen button, and closes any other
 * form, while the progress and zip dialogs are left to end on their own. A handler given to Run
 * can take over a form by returning true. Ui.Field reads private controls by reflection so tests
 * can press buttons and read labels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Ionic.Zip;
using Xunit;
using belrafen.Windows.forms;

namespace belrafen.Tests
{
    /// <summary>Closes the modal windows that a call opens, from a timer on the UI thread, and records them.</summary>
    public static class Ui
    {
        /// <summary>
        /// button is the text of the message-box button to press; when null or not found the first
        /// button is pressed. handler sees each form before the default handling.
        /// </summary>
        public static List<string> Run(Action action, string button = null, Func<Form, bool> handler = null)
        {
            var seen = new List<string>();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // OpenForms is copied because closing a form changes the collection during the
                // loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Hidden and disposed forms are passed over, and the three progress dialogs
                    // end by themselves when their work finishes.
                    if (f.IsDisposed || !f.Visible || f is ProgressDialog || f is ZipProgressDialog || f is ZipExtractProgressDialog) { continue; }
                    // A handler returning true has dealt with the form, so Run neither records nor
                    // closes it.
                    if (handler != null && handler(f)) { continue; }
                    // Message boxes are recognised by type name only.
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        // The message text comes from the private msgbox_text field; if the field
                        // is missing the entry gets empty text.
                        var text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        seen.Add(f.Text + "|" + (text == null ? "" : (string)text.GetValue(f)));
                        var buttons = Controls(f).OfType<Button>().ToList();
                        // For example button "No" presses the box's No button; with no match the
                        // first button is used.
                        var b = buttons.FirstOrDefault(x => x.Text == button) ?? buttons.First();
                        b.PerformClick();
                    }
                    else
                    {
                        // Other forms, such as an ExceptionForm, are recorded by type name and
                        // title and then closed.
                        seen.Add(f.GetType().Name + "|" + f.Text);
                        f.Close();
                    }
                }
            };
            timer.Start();
            // finally stops and disposes the timer even if the action throws, so it cannot close
            // forms opened later.
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return seen;
        }

        public static IEnumerable<Control> Controls(Control c)
        {
            // Depth first: each control is yielded before all of its descendants, at every level.
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control grand in Controls(child)) { yield return grand; }
            }
        }

        public static T Field<T>(object o, string name)
        {
            // GetField returns null for an unknown name, so GetValue then throws
            // NullReferenceException; a wrong T throws InvalidCastException.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static string TempDir()
        {
            // The "N" format gives 32 hex digits without hyphens, a new folder name each call.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Shows a zip dialog and presses its cancel button as soon as the work starts.</summary>
        public static DialogResult ShowAndCancel(Form dialog)
        {
            // Shown fires once the dialog is first displayed, so the cancel click happens while
            // ShowDialog is running.
            dialog.Shown += (s, e) => Field<belrafen.Controls.Button>(dialog, "btnCancel").PerformClick();
            return dialog.ShowDialog();
        }

        public static List<string> Entries(string zipPath)
        {
            using (ZipFile zip = ZipFile.Read(zipPath))
            {
                // Directory entries are dropped and names sorted, so comparisons do not depend on
                // the order inside the archive.
                return zip.Entries.Where(x => !x.IsDirectory).Select(x => x.FileName).OrderBy(x => x).ToList();
            }
        }
    }

    /// <summary>
    /// Public wrappers let the tests call FormBase's protected message helpers.
    /// </summary>
    public class ProbeForm : FormBase
    {
        public DialogResult Info(string format, params object[] args) { return ShowInformation("題名", format, args); }
        public DialogResult Question(string format, params object[] args) { return ShowQuestion(this, format, args); }
        public DialogResult Careful(string format, params object[] args) { return ShowCarefulQuestion("題名", format, args); }
        /// <summary>
        /// The cast to Control picks the overload that takes an owner control, here none.
        /// </summary>
        public DialogResult Error(string format, params object[] args) { return ShowError("題名", (Control)null, format, args); }
        public belrafen.Models.Message Message() { return CreateMessage("k", "text", "cope"); }
    }

    public class FormsTests
    {
        [Fact]
        public void FormBase_IconAndFormattedMessageBoxes()
        {
            using (ProbeForm form = new ProbeForm { Text = "所有者" })
            {
                // the shared icon is the blank placeholder: no pixel of it is drawn
                System.Drawing.Bitmap icon = form.Icon.ToBitmap();
                // 256 is 16 × 16: i % 16 gives the column and i / 16 the row, and every pixel must
                // have alpha 0.
                Assert.Equal(0, Enumerable.Range(0, 256).Count(i => icon.GetPixel(i % 16, i / 16).A != 0));
                // OriginalFontName holds the requested name when the platform substitutes another
                // font; when it is null the font's own name is used.
                Assert.Equal("ＭＳ ゴシック", form.Font.OriginalFontName ?? form.Font.Name);
                DialogResult result = DialogResult.None;
                // FormBase fills the format arguments, so 3 and "保存" give "3件を保存しました。".
                var seen = Ui.Run(() => result = form.Info("{0}件を{1}しました。", 3, "保存"));
                Assert.Equal(DialogResult.OK, result);
                Assert.Equal(new[] { "題名|3件を保存しました。" }, seen);
                // With an owner form, the box's title is the owner's Text, and pressing "No"
                // returns No.
                seen = Ui.Run(() => result = form.Question("削除しますか？ {0}", "a"), "No");
                Assert.Equal(DialogResult.No, result);
                Assert.Equal("所有者|削除しますか？ a", seen.Single());
                Ui.Run(() => result = form.Careful("続けますか？"), "Yes");
                Assert.Equal(DialogResult.Yes, result);
                // "{1}" with a single argument makes the formatting throw before any box opens, so
                // no Ui.Run is needed.
                Assert.Throws<FormatException>(() => form.Error("{1}", "only one"));
                Assert.Equal("cope", form.Message().MessageCope);
            }
        }

        [Fact]
        public void ExceptionDialog_ShowsTreeTogglesDetailsAndExportsUtf16()
        {
            // The exported file goes to DefaultFileName, which the save dialog's Save button
            // accepts.
            string path = Path.Combine(Ui.TempDir(), "error.txt");
            Exception ex = new InvalidOperationException("外側", new IOException("内側"));
            var found = new List<string>();
            // The handler runs on every tick while the ExceptionForm is open, and the clicks below
            // run nested message loops; busy makes those later ticks return at once instead of
            // entering again.
            bool busy = false;
            using (ExceptionDialog dialog = new ExceptionDialog(null))
            {
                dialog.DefaultFileName = path;
                Assert.Equal(path, dialog.DefaultFileName);
                Ui.Run(() => dialog.Show(ex), null, f =>
                {
                    if (f is ExceptionForm)
                    {
                        if (busy) { return true; }
                        busy = true;
                        TreeView tree = Ui.Field<TreeView>(f, "tvwTree");
                        // The root node is the outer exception and its first child the inner one.
                        found.Add(tree.Nodes[0].Text + ">" + tree.Nodes[0].Nodes[0].Text);
                        found.Add(Ui.Field<Label>(f, "lblContents").Text);
                        Panel panel = Ui.Field<Panel>(f, "pnlMessage");
                        // The message panel is hidden at first and shown after Details is pressed.
                        found.Add(panel.Visible.ToString());
                        Ui.Field<Button>(f, "btnDetails").PerformClick();
                        found.Add(panel.Visible.ToString());
                        // Export opens a save dialog modally; this second timer finds the first
                        // visible form that is not the ExceptionForm, stops itself so it clicks
                        // only once, and presses Save.
                        var closer = new Timer { Interval = 100 };
                        closer.Tick += (s, e) =>
                        {
                            foreach (Form d in Application.OpenForms.Cast<Form>().Where(x => x.Visible && !(x is ExceptionForm)).ToList())
                            {
                                closer.Stop();
                                Ui.Controls(d).OfType<Button>().First(x => x.Text == "Save").PerformClick();
                            }
                        };
                        closer.Start();
                        // PerformClick returns only after the export, by which time the closer has
                        // pressed Save.
                        Ui.Field<Button>(f, "btnExport").PerformClick();
                        closer.Dispose();
                        // Closing the form ends dialog.Show, so Ui.Run returns.
                        f.Close();
                        return true;
                    }
                    return false;
                });
                // the same dialog shown again holds only the new exception's tree
                Ui.Run(() => dialog.Show(new ArgumentException("二回目")), null, f =>
                {
                    if (!(f is ExceptionForm)) { return false; }
                    TreeView tree = Ui.Field<TreeView>(f, "tvwTree");
                    found.Add(tree.Nodes.Count + ":" + tree.Nodes[0].Text);
                    f.Close();
                    return true;
                });
            }
            Assert.Equal(new[] { "外側>内側", "外側", "False", "True", "1:二回目" }, found);
            // a dialog that nobody disposes leaves its form to the UI thread when it is finalized
            ExceptionForm abandoned = null;
            // The dialog is created on a thread that then ends, and only its private inner form is
            // kept.
            var thread = new System.Threading.Thread(() => abandoned = Ui.Field<ExceptionForm>(new ExceptionDialog(null), "form"));
            thread.Start();
            thread.Join();
            // Forcing collection and waiting for finalizers runs the abandoned dialog's finalizer
            // before the check.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.False(abandoned.IsDisposed);
            byte[] bytes = File.ReadAllBytes(path);
            // FF FE is the UTF-16 little-endian byte order mark, which is what Encoding.Unicode
            // decodes.
            Assert.Equal(new byte[] { 0xFF, 0xFE }, bytes.Take(2).ToArray());
            string text = Encoding.Unicode.GetString(bytes);
            Assert.Contains("外側", text);
            Assert.Contains("内側", text);
        }

        private static DialogResult RunProgress(DoWorkEventHandler work, out ProgressDialog dialog)
        {
            // The work receives "arg" inside an object array, as the cast on e.Argument below
            // shows.
            dialog = new ProgressDialog(work, "arg");
            dialog.ProgressBarStyle = ProgressBarStyle.Blocks;
            return dialog.ShowDialog();
        }

        [Fact]
        public void ProgressDialog_EndsInOkCancelOrAbort()
        {
            ProgressDialog dialog;
            var reported = new List<string>();
            Assert.Equal(DialogResult.OK, RunProgress((s, e) =>
            {
                BackgroundWorker bw = (BackgroundWorker)s;
                // A value of 150 is above 100; the dialog still ends OK and keeps the last message
                // as ProcessMessage.
                bw.ReportProgress(150, "処理中");
                System.Threading.Thread.Sleep(200);
                // Whatever the work puts in e.Result becomes dialog.Result.
                e.Result = ((object[])e.Argument)[0];
            }, out dialog));
            Assert.Equal("arg", dialog.Result);
            Assert.Equal("処理中", dialog.ProcessMessage);
            Assert.Null(dialog.Error);

            // Setting e.Cancel ends the dialog with Cancel and leaves Result null.
            Assert.Equal(DialogResult.Cancel, RunProgress((s, e) => e.Cancel = true, out dialog));
            Assert.Null(dialog.Result);

            // An exception thrown by the work ends the dialog with Abort and is kept in Error.
            Assert.Equal(DialogResult.Abort, RunProgress((s, e) => { throw new IOException("失敗"); }, out dialog));
            Assert.Equal("失敗", dialog.Error.Message);
        }

        private static string MakeTree()
        {
            // Builds prog with a.txt, sub/b.txt and skip/c.txt, and returns the prog folder.
            string root = Path.Combine(Ui.TempDir(), "prog");
            Directory.CreateDirectory(Path.Combine(root, "sub"));
            Directory.CreateDirectory(Path.Combine(root, "skip"));
            File.WriteAllText(Path.Combine(root, "a.txt"), "a");
            File.WriteAllText(Path.Combine(root, "sub", "b.txt"), "b");
            File.WriteAllText(Path.Combine(root, "skip", "c.txt"), "c");
            return root;
        }

        [Fact]
        public void ZipProgressDialog_ZipsFolderSelectionAndDictionary()
        {
            string root = MakeTree();
            string dir = Path.GetDirectoryName(root);
            string whole = Path.Combine(dir, "whole.zip"), part = Path.Combine(dir, "part.zip"), dict = Path.Combine(dir, "dict.zip");
            using (var d = new ZipProgressDialog(root, whole, "コメント"))
            {
                Assert.Equal(DialogResult.OK, d.ShowDialog());
            }
            // Zipping a folder puts its own name, prog, at the start of each entry.
            Assert.Equal(new[] { "prog/a.txt", "prog/skip/c.txt", "prog/sub/b.txt" }, Ui.Entries(whole));
            // Reading with UTF-8 lets the comment come back unchanged.
            using (ZipFile zip = ZipFile.Read(whole, new ReadOptions { Encoding = Encoding.UTF8 })) { Assert.Equal("コメント", zip.Comment); }

            // The selection criteria exclude every file under skip; root sets the folder the entry
            // names are made relative to.
            string criteria = string.Format("(name != {0}\\*.*)", Path.Combine(root, "skip"));
            using (var d = new ZipProgressDialog(criteria, root, part, ""))
            {
                Assert.Equal(DialogResult.OK, d.ShowDialog());
            }
            Assert.Equal(new[] { "prog/a.txt", "prog/sub/b.txt" }, Ui.Entries(part));

            // Each key becomes the top-level folder for the files of the folder it maps to.
            var folders = new Dictionary<string, string> { { "X_ROOT", Path.Combine(root, "sub") }, { "Y_DL", Path.Combine(root, "skip") } };
            using (var d = new ZipProgressDialog(folders, dict, ""))
            {
                Assert.Equal(DialogResult.OK, d.ShowDialog());
            }
            Assert.Equal(new[] { "X_ROOT/b.txt", "Y_DL/c.txt" }, Ui.Entries(dict));
        }

        [Fact]
        public void ZipProgressDialog_FailureEndsInAbortWithErrorAndCancelInCancel()
        {
            string root = MakeTree();
            // A zip path inside a missing folder ends in Abort with Error set.
            using (var d = new ZipProgressDialog(root, Path.Combine(root, "missing", "x.zip"), ""))
            {
                Assert.Equal(DialogResult.Abort, d.ShowDialog());
                Assert.NotNull(d.Error);
            }
            // A source folder that does not exist ends the same way.
            using (var d = new ZipProgressDialog(Path.Combine(root, "nothing"), Path.Combine(root, "y.zip"), ""))
            {
                Assert.Equal(DialogResult.Abort, d.ShowDialog());
                Assert.NotNull(d.Error);
            }

            // Fifty files of 10000 characters give the zip enough work for the cancel to land
            // before it finishes.
            for (int i = 0; i < 50; i++) { File.WriteAllText(Path.Combine(root, "sub", i + ".txt"), new string('x', 10000)); }
            using (var d = new ZipProgressDialog(root, Path.Combine(root, "..", "cancelled.zip"), "") { UseCancel = true })
            {
                Assert.Equal(DialogResult.Cancel, Ui.ShowAndCancel(d));
            }
            // A cancelled run leaves no zip behind.
            Assert.False(File.Exists(Path.Combine(root, "..", "cancelled.zip")));
        }

        [Fact]
        public void ZipExtractProgressDialog_ExtractsMapsAndSkipsUnsafeNames()
        {
            string dir = Ui.TempDir();
            string zipPath = Path.Combine(dir, "in.zip");
            using (ZipFile zip = new ZipFile(Encoding.UTF8))
            {
                zip.AddEntry("prog/a.txt", "a");
                zip.AddEntry("A_ROOT/r.txt", "r");
                zip.AddEntry("temp_vs1/t.txt", "t");
                // An entry named with ".." would reach outside the target; the checks below show
                // it is not written there.
                zip.AddEntry("../evil.txt", "e");
                zip.Save(zipPath);
            }
            string target = Path.Combine(dir, "out");
            using (var d = new ZipExtractProgressDialog(zipPath, target))
            {
                Assert.Equal(DialogResult.OK, d.ShowDialog());
            }
            Assert.Equal("a", File.ReadAllText(Path.Combine(target, "prog", "a.txt")));
            Assert.False(File.Exists(Path.Combine(dir, "evil.txt")));

            string rootDir = Path.Combine(dir, "root");
            string install = Path.Combine(dir, "install");
            // A_ROOT entries go to rootDir; the value carries a trailing separator.
            var map = new Dictionary<string, string> { { "A_ROOT", rootDir + "/" } };
            using (var d = new ZipExtractProgressDialog(zipPath, map))
            {
                // temp_vs1 entries are written under BelrafenInstallPath, into belrafen/temp/vs1.
                d.BelrafenInstallPath = install;
                Assert.Equal(DialogResult.OK, d.ShowDialog());
            }
            Assert.Equal("r", File.ReadAllText(Path.Combine(rootDir, "r.txt")));
            Assert.Equal("t", File.ReadAllText(Path.Combine(install, "belrafen", "temp", "vs1", "t.txt")));
            Assert.False(File.Exists(Path.Combine(dir, "evil.txt")));

            // A file that is not a zip ends in Abort with Error set.
            File.WriteAllText(Path.Combine(dir, "broken.zip"), "not a zip");
            using (var d = new ZipExtractProgressDialog(Path.Combine(dir, "broken.zip"), target))
            {
                Assert.Equal(DialogResult.Abort, d.ShowDialog());
                Assert.NotNull(d.Error);
            }

            // an entry whose data fails its CRC stops both kinds of extraction
            string damaged = Path.Combine(dir, "damaged.zip");
            using (ZipFile zip = new ZipFile(Encoding.UTF8))
            {
                // Storing without compression puts the entry's data verbatim in the file, so the
                // test can find and alter it.
                zip.CompressionLevel = Ionic.Zlib.CompressionLevel.None;
                zip.AddEntry("A_ROOT/bad.txt", "0123456789abcdef");
                zip.Save(damaged);
            }
            byte[] bytes = File.ReadAllBytes(damaged);
            // ASCII decoding maps each byte to one character, so the index is the byte offset; XOR
            // 1 flips the low bit of the data's first byte, e.g. '0' becomes '1', so the size
            // stays but the CRC no longer matches.
            bytes[Encoding.ASCII.GetString(bytes).IndexOf("0123456789abcdef")] ^= 1;
            File.WriteAllBytes(damaged, bytes);
            // Both constructors are covered: extraction into one folder and extraction by folder
            // map.
            foreach (var d in new[] { new ZipExtractProgressDialog(damaged, target), new ZipExtractProgressDialog(damaged, map) })
            {
                using (d)
                {
                    d.BelrafenInstallPath = install;
                    Assert.Equal(DialogResult.Abort, d.ShowDialog());
                    Assert.IsType<BadCrcException>(d.Error);
                }
            }

            // a target file that cannot be written (a folder stands in its place) stops both kinds of extraction
            foreach (string blocked in new[] { Path.Combine(target, "prog", "a.txt"), Path.Combine(rootDir, "r.txt") })
            {
                // A folder with a child where a file should be makes writing that file fail.
                File.Delete(blocked);
                Directory.CreateDirectory(Path.Combine(blocked, "x"));
            }
            foreach (var d in new[] { new ZipExtractProgressDialog(zipPath, target), new ZipExtractProgressDialog(zipPath, map) })
            {
                using (d)
                {
                    d.BelrafenInstallPath = install;
                    Assert.Equal(DialogResult.Abort, d.ShowDialog());
                    // Any IOException or subclass is accepted.
                    Assert.IsAssignableFrom<IOException>(d.Error);
                }
            }

            // the cancel button stops the extraction
            string many = Path.Combine(dir, "many.zip");
            using (ZipFile zip = new ZipFile(Encoding.UTF8))
            {
                // Fifty entries of 10000 characters give the extraction enough work for the cancel
                // to arrive in time.
                for (int i = 0; i < 50; i++) { zip.AddEntry("many/" + i + ".txt", new string('x', 10000)); }
                zip.Save(many);
            }
            using (var d = new ZipExtractProgressDialog(many, target) { UseCancel = true })
            {
                Assert.Equal(DialogResult.Cancel, Ui.ShowAndCancel(d));
            }
            // The last entry was never extracted, so the cancel stopped the work before the end.
            Assert.False(File.Exists(Path.Combine(target, "many", "49.txt")));
        }
    }
}
