/*
 * Shows an exception in a dialog. The Load handler reads the exception held in the Exception
 * property, so it must be set before the form is shown. Load draws the system error icon, puts the
 * outermost message in the header label and builds a tree of the InnerException chain. Each tree
 * node is mapped to its exception in _treeDictionary, so selecting a node fills the detail text
 * box through CreateMessage. Exporting asks for a path and writes GetExportContexts for the root
 * node's exception. The details button switches between a collapsed and an expanded layout;
 * ShowOrHideMessage and OnSizeChanged share the two remembered sizes so both states keep one width
 * but separate heights.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using belrafen.Models;
using belrafen.Utilities;

#endregion

namespace belrafen.Windows.forms {
    /// <summary>
    /// 例外を表示する画面です。
    /// </summary>
    public class ExceptionForm : Form {
        #region プロテクテッド定数

        /// <summary>
        /// 詳細メッセージの表示データ
        /// </summary>
        protected const String detailsMsgOpen = ">> 詳細表示(&D)";

        /// <summary>
        /// 詳細メッセージの非表示データ
        /// </summary>
        protected const String detailsMsgClose = "<< 詳細非表示(&D)";
        #endregion

        #region プロテクテッド静的変数

        /// <summary>
        /// 詳細ビューを非表示にしたとき（初期状態）のサイズ
        /// </summary>
        protected static readonly Size closingMinFormSize = new Size(640, 286);

        /// <summary>
        /// 詳細ビューを表示時のサイズ
        /// </summary>
        protected static readonly Size openingMinFormSize = new Size(640, 480);
        #endregion

        #region プロテクテッド変数

        /// <summary>
        /// 表示する例外
        /// </summary>
        protected Exception _exception;

        /// <summary>
        /// メッセージ（詳細ビュー）を表示するか否かを表す値
        /// </summary>
        protected bool _isShowMessage;

        /// <summary>
        /// 例外ツリーにセットされた値のハッシュ
        /// </summary>
        protected Dictionary<TreeNode, Exception> _treeDictionary = new Dictionary<TreeNode, Exception>();

        /// <summary>
        /// 閉じた状態のフォームサイズ
        /// </summary>
        protected Size _closingFormSize = closingMinFormSize;

        /// <summary>
        /// 開いた状態のフォームサイズ
        /// </summary>
        protected Size _openingFormSize = openingMinFormSize;

        /// <summary>
        /// デフォルトのファイル名
        /// </summary>
        protected String _defaultFileName;
        #endregion

        #region コンストラクタ

        /// <summary>
        /// <see cref="ExceptionForm"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        public ExceptionForm() {
            // Creates the controls and wires the Load, click and tree events, so it has to run
            // before any other code touches the controls.
            InitializeComponent();

            // デフォルトのファイル名をセットする
            this._defaultFileName = "*.txt";
        }
        #endregion

        #region 公開フィールド

        /// <summary>
        /// 処理結果の例外
        /// </summary>
        internal Exception Exception {
            // Only the Load handler reads this value, so setting it after the form is on screen
            // does not refresh the view.
            get { return this._exception; }
            set { this._exception = value; }
        }

        /// <summary>
        /// デフォルトの保存
        /// </summary>
        public String DefaultFileName {
            // Used as the initial file name in the save dialog; the constructor sets it to
            // "*.txt".
            get { return this._defaultFileName; }
            set { this._defaultFileName = value; }
        }
        #endregion

        #region 画面初期処理

        /// <summary>
        /// フォームの初期化処理
        /// </summary>
        private void ExceptionForm_Load(Object sender, EventArgs e) {
            {
                // Ｘメークをピクチャボックスに表示します。
                Size pictureSize = this.picIcon.Size;
                // The bitmap matches the picture box, and the icon is drawn at its own size from
                // the top-left corner, so a smaller box would clip it.
                Bitmap sizeBitmap = new Bitmap(pictureSize.Width, this.picIcon.Size.Height);
                // Only the Graphics object is disposed here; the bitmap has to stay alive because
                // the picture box keeps displaying it.
                using (Graphics g = Graphics.FromImage(sizeBitmap)) {
                    g.DrawIcon(SystemIcons.Error, 0, 0);
                }
                this.picIcon.Image = sizeBitmap;
            }

            // 前回表示した例外ツリーをクリアします。
            this.tvwTree.Nodes.Clear();
            // The dictionary is keyed by node objects, so it is cleared together with the nodes;
            // otherwise it would keep entries for nodes no longer in the tree.
            this._treeDictionary.Clear();

            // 例外インスタンスがセットされていたら、例外情報を表示
            // 例外インスタンスがセットされていない場合は例外ビューは非表示
            if (this._exception != null) {
                // 例外のメッセージを表示します。
                this.ShowRootException(this._exception);

                // 全例外情報を表示します。
                this.ShowExceptionTree(null, this._exception);
            }

            // メッセージの表示状態に従い画面の表示を更新します。
            this.ShowOrHideMessage();
        }
        #endregion

        #region イベント

        /// <summary>
        /// ツリービューの項目を選択したときの処理
        /// </summary>
        private void tvwMain_AfterSelect(Object sender, TreeViewEventArgs e) {
            // A node with no entry in the dictionary leaves the detail text as it was.
            Exception ex = null;
            if (_treeDictionary.TryGetValue(e.Node, out ex)) {
                this.txtMessage.Text = this.CreateMessage(ex);
            }
        }

        /// <summary>
        /// 閉じるボタンのクリック処理
        /// </summary>
        private void btnClose_Click(Object sender, EventArgs e) {
            // Closing ends the modal ShowDialog call made by the caller.
            this.Close();
        }

        /// <summary>
        /// 詳細表示ボタンのクリック処理
        /// </summary>
        private void btnDetails_Click(Object sender, EventArgs e) {
            // Flips between the collapsed and expanded layout; ShowOrHideMessage then applies the
            // new state.
            this._isShowMessage = !this._isShowMessage;
            this.ShowOrHideMessage();
        }

        /// <summary>
        /// エクスポートボタンのクリック処理
        /// </summary>
        private void btnExport_Click(System.Object sender, System.EventArgs e) {
            // With no exception set, the tree is empty and there is nothing to export.
            if (this.tvwTree.Nodes.Count == 0) {
                return;
            }

            Exception ex = null;
            // Node 0 is the outermost exception, so the export always starts from the root,
            // whichever node is selected.
            if (_treeDictionary.TryGetValue(this.tvwTree.Nodes[0], out ex)) {
                this.ExportExceptionText(ex);
            }
        }
        #endregion

        #region テキスト処理

        /// <summary>
        /// 指定された例外のメッセージを表示します。
        /// </summary>
        /// <param name="rootException"></param>
        private void ShowRootException(Exception rootException) {
            // At design time there is no real exception to show, so the header label keeps its
            // designer text.
            if (this.DesignMode) {
                // デザイン時は何もしない
                return;
            }

            // Only the outermost message goes in the header; inner messages appear as tree nodes.
            this.lblContents.Text = rootException.Message;
        }

        /// <summary>
        /// 例外ツリーを表示
        /// </summary>
        private void ShowExceptionTree(TreeNode parentNode, Exception rootException) {
            // This null check ends the recursion when the innermost exception is reached, and also
            // covers a null top-level call.
            if (rootException == null) {
                return;
            }

            try { 
                // ノードを作成
                TreeNode currentNode = new TreeNode(rootException.Message );

                // ツリー辞書にセット
                _treeDictionary.Add(currentNode, rootException);

                // 内部例外が存在するならば。再帰処理を行う
                if (rootException.InnerException != null) {
                    // The inner exception's subtree is built onto this node before the node itself
                    // is attached. For A wrapping B wrapping C, the tree becomes the single chain
                    // A > B > C.
                    this.ShowExceptionTree(currentNode, rootException.InnerException);
                }

                // 親ノードが存在しない場合は、ツリーに追加
                // ※最初に実行された場合
                if (parentNode == null) {
                     // Only the first, top-level call passes a null parent, so the tree gets
                     // exactly one root.
                     tvwTree.Nodes.Add(currentNode);
                }
                else {
                    // 親ノードがすでに存在するならば、親ノードにノードを追加
                    // ※内部的に再帰実行された場合
                    parentNode.Nodes.Add(currentNode);
                }

                // This runs at every recursion level, but the outermost call runs last and leaves
                // the whole chain expanded.
                tvwTree.ExpandAll();
                if (0 < tvwTree.Nodes.Count) {
                    // Scrolls the root node into view after expanding.
                    tvwTree.Nodes[0].EnsureVisible();
                }
            }
            catch (Exception) {
                throw;
            }
        }
        #endregion

        #region フォーム描画処理

        /// <summary>
        /// 画面の表示状態に従って表示を更新を行います。
        /// </summary>
        private void ShowOrHideMessage() {
            // Panel visibility, button caption and sizing grip all follow the one flag, so the
            // grip appears only while the form can be resized.
            this.pnlMessage.Visible = this._isShowMessage;
            this.btnDetails.Text = this._isShowMessage ? detailsMsgClose : detailsMsgOpen;
            this.stsMain.SizingGrip = this._isShowMessage;

            // Layout is suspended while min, max and size change together, and resumed in reverse
            // order below.
            this.SuspendLayout();
            this.pnlMessage.SuspendLayout();

            if (this._isShowMessage) {
                // The expanded minimum of 640x480 applies before the remembered size is restored.
                this.MinimumSize = openingMinFormSize;
                // An empty size removes the upper limit set while collapsed, so the opened form
                // can grow freely and gets back its remembered width.
                this.MaximumSize = Size.Empty;
                this.Size = this._openingFormSize;
            }
            else {
                // A maximized or minimized size is not remembered, so restoring later gives back
                // the last normal-window size.
                if (this.WindowState == FormWindowState.Normal) {
                    this._openingFormSize = this.Size;
                }
                // Collapsing resizes the form, and OnSizeChanged would store that width as the
                // opened one, so the opened size is kept here and put back afterwards.
                Size openingFormSize = this._openingFormSize;

                // The minimum is lowered first; with the expanded 640x480 minimum still in force,
                // a height of 286 would be raised back to 480.
                this.MinimumSize = closingMinFormSize;
                this.Size = this._closingFormSize;
                // The maximum is set last and equals the minimum, so the collapsed form is fixed
                // at 640x286. For example, a remembered 800x286 is clamped back to 640x286.
                this.MaximumSize = closingMinFormSize;
                this._openingFormSize = openingFormSize;
            }

            // Resumes layout in reverse order of the suspend calls above.
            this.pnlMessage.ResumeLayout();
            this.ResumeLayout();
        }

        /// <summary>
        /// フォームのリサイズ（開いた状態と閉じた状態のサイズを保持）
        /// </summary>
        protected override void OnSizeChanged(System.EventArgs e) {
            // The base call runs first, so SizeChanged handlers see the new size before the sizes
            // are stored.
            base.OnSizeChanged(e);

            // Only the width is shared between the states. For example, resizing to 900x500 gives
            // an expanded size of 900 by its old height and a collapsed size of 900x286. The
            // expanded height itself is saved when the form collapses.
            if (this.WindowState == FormWindowState.Normal) {
                // 最大化されていない場合は、開いている時のサイズと閉じている時のサイズを一度インスタンスに格納する
                this._openingFormSize = new Size(this.Size.Width, this._openingFormSize.Height);
                this._closingFormSize = new Size(this.Size.Width, this._closingFormSize.Height);
            }
        }
        #endregion

        #region エクスポート処理


        /// <summary>
        /// テキストでエクスポートを行います。
        /// </summary>
        /// <param name="ex">エクスポートする例外</param>
        private void ExportExceptionText(Exception ex) {
            // パスを取得します。
            String savePath = this.GetExportPath();
            // A null path means the save dialog was not confirmed, so nothing is written.
            if (savePath == null)  {
                return;
            }

            // テキストの内容を取得します。
            String exportContexts = this.GetExportContexts(ex, 0);

            // ファイル出力
            using (StreamWriter sw = new StreamWriter(savePath, false, Encoding.Unicode)) {
                // With append set to false, an existing file is overwritten. Encoding.Unicode
                // writes UTF-16 text, preceded by its byte-order mark.
                sw.Write(exportContexts.ToString());
                sw.Flush();
                sw.Close();
            }
        }

        /// <summary>
        /// パスを取得します。
        /// </summary>
        private String GetExportPath() {
            // Stays null unless the dialog returns OK, which ExportExceptionText treats as cancel.
            String exportPath = null;

            // ファイル保存ダイアログ表示
            this.sfdExport.Title = this.Text + " - エクスポート";
            // Each export starts in the user's desktop folder, regardless of where the previous
            // export was saved.
            this.sfdExport.InitialDirectory 
                = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            this.sfdExport.FileName = this._defaultFileName;
            this.sfdExport.DefaultExt = "txt";
            this.sfdExport.Filter = "テキスト ファイル (*.txt)|*.txt|全てのファイル (*.*)|*.*";
            this.sfdExport.FilterIndex = 0;

            // Shown modally with this form as owner, so the error form stays blocked until a
            // choice is made.
            DialogResult result = sfdExport.ShowDialog(this);
            if (result == DialogResult.OK) {
                exportPath = this.sfdExport.FileName;
            }

            return exportPath;
        }
        #endregion

        #region プロテクテッドメソッド

        /// <summary>
        /// メッセージを作成します。オーバーライド可能です。
        /// </summary>
        protected virtual String CreateMessage(Exception ex) {
            // Subclasses can override this to change the per-node detail text; by default it is
            // delegated to ExceptionHelper.
            return ExceptionHelper.CreateMessage(ex);
        }

        /// <summary>
        /// エクスポートテキストを作成します。オーバーライド可能です。
        /// </summary>
        protected virtual String GetExportContexts(Exception ex, Int32 depth) {
            // The export calls this with depth 0 for the root exception; overriding it changes the
            // file contents.
            return ExceptionHelper.GetExportContexts(ex, depth);
        }

        /// <summary> 
        ///  使用中のリソースをすべて解放します。
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Disposes the designer container only if it exists; the base call then disposes the
            // form and its child controls.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows フォーム デザイナで生成されたコード 

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExceptionForm));
            this.tvwTree = new System.Windows.Forms.TreeView();
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.lblMessage2 = new System.Windows.Forms.Label();
            this.lblMessage1 = new System.Windows.Forms.Label();
            this.picIcon = new System.Windows.Forms.PictureBox();
            this.lblContents = new System.Windows.Forms.Label();
            this.stsMain = new System.Windows.Forms.StatusStrip();
            this.btnClose = new System.Windows.Forms.Button();
            this.pnlTree = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnDetails = new System.Windows.Forms.Button();
            this.pnlFooter = new System.Windows.Forms.Panel();
            this.btnExport = new System.Windows.Forms.Button();
            this.pnlMessage = new System.Windows.Forms.Panel();
            this.txtMessage = new System.Windows.Forms.TextBox();
            this.sfdExport = new System.Windows.Forms.SaveFileDialog();
            this.pnlHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picIcon)).BeginInit();
            this.pnlTree.SuspendLayout();
            this.panel1.SuspendLayout();
            this.pnlFooter.SuspendLayout();
            this.pnlMessage.SuspendLayout();
            this.SuspendLayout();
            // 
            // tvwTree
            // 
            this.tvwTree.BackColor = System.Drawing.SystemColors.Control;
            this.tvwTree.Dock = System.Windows.Forms.DockStyle.Top;
            this.tvwTree.FullRowSelect = true;
            this.tvwTree.HideSelection = false;
            this.tvwTree.Location = new System.Drawing.Point(10, 10);
            this.tvwTree.Name = "tvwTree";
            this.tvwTree.Size = new System.Drawing.Size(612, 57);
            this.tvwTree.TabIndex = 0;
            this.tvwTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvwMain_AfterSelect);
            // 
            // pnlHeader
            // 
            this.pnlHeader.BackColor = System.Drawing.SystemColors.Window;
            this.pnlHeader.Controls.Add(this.lblMessage2);
            this.pnlHeader.Controls.Add(this.lblMessage1);
            this.pnlHeader.Controls.Add(this.picIcon);
            this.pnlHeader.Controls.Add(this.lblContents);
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(632, 92);
            this.pnlHeader.TabIndex = 0;
            this.pnlHeader.TabStop = true;
            // 
            // lblMessage2
            // 
            this.lblMessage2.AutoSize = true;
            this.lblMessage2.Location = new System.Drawing.Point(60, 29);
            this.lblMessage2.Name = "lblMessage2";
            this.lblMessage2.Size = new System.Drawing.Size(244, 12);
            this.lblMessage2.TabIndex = 4;
            this.lblMessage2.Text = "社内担当者または開発元へお問い合わせください。";
            // 
            // lblMessage1
            // 
            this.lblMessage1.AutoSize = true;
            this.lblMessage1.Location = new System.Drawing.Point(60, 12);
            this.lblMessage1.Name = "lblMessage1";
            this.lblMessage1.Size = new System.Drawing.Size(234, 12);
            this.lblMessage1.TabIndex = 4;
            this.lblMessage1.Text = "アプリケーションの実行中にエラーが発生しました。";
            // 
            // picIcon
            // 
            this.picIcon.Location = new System.Drawing.Point(12, 12);
            this.picIcon.Name = "picIcon";
            this.picIcon.Size = new System.Drawing.Size(32, 32);
            this.picIcon.TabIndex = 3;
            this.picIcon.TabStop = false;
            // 
            // lblContents
            // 
            this.lblContents.Location = new System.Drawing.Point(60, 50);
            this.lblContents.Name = "lblContents";
            this.lblContents.Size = new System.Drawing.Size(560, 34);
            this.lblContents.TabIndex = 0;
            this.lblContents.Text = "内容はココに表示されます。";
            // 
            // stsMain
            // 
            this.stsMain.Location = new System.Drawing.Point(0, 431);
            this.stsMain.Name = "stsMain";
            this.stsMain.Size = new System.Drawing.Size(632, 22);
            this.stsMain.TabIndex = 4;
            this.stsMain.Text = "statusStrip1";
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(505, 3);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(117, 26);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "閉じる(&C)";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // pnlTree
            // 
            this.pnlTree.Controls.Add(this.tvwTree);
            this.pnlTree.Controls.Add(this.panel1);
            this.pnlTree.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTree.Location = new System.Drawing.Point(0, 92);
            this.pnlTree.Name = "pnlTree";
            this.pnlTree.Padding = new System.Windows.Forms.Padding(10, 10, 10, 0);
            this.pnlTree.Size = new System.Drawing.Size(632, 99);
            this.pnlTree.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnDetails);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(10, 73);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(612, 26);
            this.panel1.TabIndex = 6;
            // 
            // btnDetails
            // 
            this.btnDetails.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnDetails.Location = new System.Drawing.Point(495, 0);
            this.btnDetails.Name = "btnDetails";
            this.btnDetails.Size = new System.Drawing.Size(117, 26);
            this.btnDetails.TabIndex = 3;
            this.btnDetails.Text = ">> 詳細表示(&D)";
            this.btnDetails.UseVisualStyleBackColor = true;
            this.btnDetails.Click += new System.EventHandler(this.btnDetails_Click);
            // 
            // pnlFooter
            // 
            this.pnlFooter.Controls.Add(this.btnClose);
            this.pnlFooter.Controls.Add(this.btnExport);
            this.pnlFooter.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlFooter.Location = new System.Drawing.Point(0, 395);
            this.pnlFooter.Name = "pnlFooter";
            this.pnlFooter.Padding = new System.Windows.Forms.Padding(10, 5, 10, 5);
            this.pnlFooter.Size = new System.Drawing.Size(632, 36);
            this.pnlFooter.TabIndex = 3;
            // 
            // btnExport
            // 
            this.btnExport.Location = new System.Drawing.Point(10, 3);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(117, 26);
            this.btnExport.TabIndex = 4;
            this.btnExport.Text = "ファイル出力(&F)";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // pnlMessage
            // 
            this.pnlMessage.Controls.Add(this.txtMessage);
            this.pnlMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMessage.Location = new System.Drawing.Point(0, 191);
            this.pnlMessage.Name = "pnlMessage";
            this.pnlMessage.Padding = new System.Windows.Forms.Padding(10, 5, 10, 5);
            this.pnlMessage.Size = new System.Drawing.Size(632, 204);
            this.pnlMessage.TabIndex = 2;
            // 
            // txtMessage
            // 
            this.txtMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtMessage.Location = new System.Drawing.Point(10, 5);
            this.txtMessage.Multiline = true;
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.ReadOnly = true;
            this.txtMessage.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtMessage.Size = new System.Drawing.Size(612, 194);
            this.txtMessage.TabIndex = 0;
            this.txtMessage.WordWrap = false;
            // 
            // ExceptionForm
            // 
            this.ClientSize = new System.Drawing.Size(632, 453);
            this.Controls.Add(this.pnlMessage);
            this.Controls.Add(this.pnlFooter);
            this.Controls.Add(this.pnlTree);
            this.Controls.Add(this.stsMain);
            this.Controls.Add(this.pnlHeader);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "ExceptionForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "エラー メッセージ";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.ExceptionForm_Load);
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picIcon)).EndInit();
            this.pnlTree.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.pnlFooter.ResumeLayout(false);
            this.pnlMessage.ResumeLayout(false);
            this.pnlMessage.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private IContainer components;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private TextBox txtMessage;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private TreeView tvwTree;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private Panel pnlHeader;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private Label lblMessage1;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private PictureBox picIcon;
        /// <summary>
        /// 例外メッセージ
        /// </summary>
        private Label lblContents;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private Label lblMessage2;
        /// <summary>
        /// ステータスバー
        /// </summary>
        private StatusStrip stsMain;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private Button btnClose;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private Panel pnlTree;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private Panel pnlFooter;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private Panel pnlMessage;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private Panel panel1;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private Button btnDetails;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private Button btnExport;
        /// <summary>
        /// One dialog instance is reused for every export, and GetExportPath reassigns all of its
        /// settings each time.
        /// </summary>
        private SaveFileDialog sfdExport;
        #endregion
    }
}
