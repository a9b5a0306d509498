/*
 * Base form for the application's windows. It sets the font, key preview, centered start position
 * and the resource icon, then offers protected wrappers around MessageBox.Show. Each wrapper fills
 * composite-format placeholders from its arguments and fixes the buttons, icon and default button
 * for its family. The owner overloads use the owner's Text as the caption. The focusControl
 * overloads move focus to the named control before the box appears. Two factory methods build
 * Guide and Message model objects with a fixed first argument of 0.
 */
using System.ComponentModel;
using System.Windows.Forms;
using belrafen.Models;
using belrafen.Controls;

namespace belrafen.Windows.forms {
    /// <summary>
    /// Derived forms inherit the designer settings and icon, and get the message-box helpers as
    /// protected members.
    /// </summary>
    public class FormBase : Form {
        #region Windows フォーム デザイナで生成されたコード

        private IContainer components;
        #endregion

        #region FormBase.cs

        /// <summary>
        /// Formのコンストラクタ処理
        /// </summary>
        public FormBase() {
            // The icon is assigned after InitializeComponent, so it replaces any icon set by the
            // designer code.
            InitializeComponent();

            // フォームのアイコンを設定
            this.Icon = belrafen.Windows.forms.Properties.Resources.favicon;
        }
        #endregion

        #region FormBase.MessageBox
        #region ShowMessageBox関数
        /// <summary>
        /// Messageのコンポジット化処理
        /// </summary>
        protected System.Windows.Forms.DialogResult ShowMessageBox(Form owner, string formatMessage, object[] args, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton){
            // Placeholders are filled from args; for example, "{0} items" with 3 gives "3 items".
            // A placeholder with no matching argument throws FormatException, and literal braces
            // must be written doubled.
            string formattedMessage = string.Format(formatMessage, args);
            // The box is owned by the given form and takes its title from owner.Text, so owner
            // must not be null.
            return System.Windows.Forms.MessageBox.Show(owner, formattedMessage, owner.Text, buttons, icon, defaultButton);
        }

        /// <summary>
        /// Messageのコンポジット化処理
        /// </summary>
        protected System.Windows.Forms.DialogResult ShowMessageBox(string caption, string formatMessage, object[] args, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton){
            // フォーマットを展開して渡す。
            string formattedMessage = string.Format(formatMessage, args);
            // No owner window is passed here; the caption comes from the argument instead.
            return System.Windows.Forms.MessageBox.Show(formattedMessage, caption, buttons, icon, defaultButton);
        }
        #endregion

        #region ShowInformation関数
        /// <summary>
        /// Informationのコンポジット化処理
        /// </summary>
        protected System.Windows.Forms.DialogResult ShowInformation(Form owner, string formatMessage, params object[] args){
            // Information boxes have a single OK button, which is also the default.
            return this.ShowMessageBox(owner, formatMessage, args, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Informationのコンポジット化処理
        /// </summary>
        protected System.Windows.Forms.DialogResult ShowInformation(string caption, string formatMessage, params object[] args){
            return this.ShowMessageBox(caption, formatMessage, args, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
        }
        #endregion

        #region ShowWarning関数
        /// <summary>
        /// Warningのコンポジット化処理
        /// </summary>
        protected System.Windows.Forms.DialogResult ShowWarning(Form owner, string formatMessage, params object[] args){
            return this.ShowMessageBox(owner, formatMessage, args, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Warningのコンポジット化処理
        /// </summary>
        protected System.Windows.Forms.DialogResult ShowWarning(Form owner, Control focusControl, string formatMessage, params object[] args) {
            // Focus moves to the control the message is about before the modal box opens; passing
            // null skips this step.
            if (focusControl != null) {
                focusControl.Focus();
            }
            // An existing object[] passed to a params parameter is used as the array itself, so
            // the arguments are not wrapped a second time.
            return this.ShowWarning(owner, formatMessage, args);
        }

        /// <summary>
        /// Warningのコンポジット化処理
        /// </summary>
        protected System.Windows.Forms.DialogResult ShowWarning(string caption, string formatMessage, params object[] args){
            return this.ShowMessageBox(caption, formatMessage, args, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Warningのコンポジット化処理
        /// </summary>
        protected System.Windows.Forms.DialogResult ShowWarning(string caption, Control focusControl, string formatMessage, params object[] args) {
            if (focusControl != null) {
                focusControl.Focus();
            }
            return this.ShowWarning(caption, formatMessage, args);
        }
        #endregion

        #region ShowError関数
        /// <summary>
        /// Errorのコンポジット化処理
        /// </summary>
        protected System.Windows.Forms.DialogResult ShowError(Form owner, string formatMessage, params object[] args){
            return this.ShowMessageBox(owner, formatMessage, args, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Errorのコンポジット化処理
        /// </summary>
        protected System.Windows.Forms.DialogResult ShowError(Form owner, Control focusControl, string formatMessage, params object[] args) {
            if (focusControl != null) {
                focusControl.Focus();
            }
            return this.ShowError(owner, formatMessage, args);
        }

        /// <summary>
        /// Errorのコンポジット化処理
        /// </summary>
        protected System.Windows.Forms.DialogResult ShowError(string caption, string formatMessage, params object[] args){
            return this.ShowMessageBox(caption, formatMessage, args, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Errorのコンポジット化処理
        /// </summary>
        protected System.Windows.Forms.DialogResult ShowError(string caption, Control focusControl, string formatMessage, params object[] args) {
            if (focusControl != null) {
                focusControl.Focus();
            }
            return this.ShowError(caption, formatMessage, args);
        }
        #endregion

        #region ShowQuestion関数
        /// <summary>
        /// Questionのコンポジット化処理
        /// </summary>
        protected System.Windows.Forms.DialogResult ShowQuestion(Form owner, string formatMessage, params object[] args){
            // Yes is the default button, so pressing Enter answers Yes.
            return this.ShowMessageBox(owner, formatMessage, args, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Questionのコンポジット化処理
        /// </summary>
        protected System.Windows.Forms.DialogResult ShowQuestion(string caption, string formatMessage, params object[] args){
            return this.ShowMessageBox(caption, formatMessage, args, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
        }
        #endregion

        #region ShowCarefulQuestion関数
        /// <summary>
        /// Questionのコンポジット化処理
        /// </summary>
        protected System.Windows.Forms.DialogResult ShowCarefulQuestion(Form owner, string formatMessage, params object[] args){
            // The second button, No, is the default here, so pressing Enter cannot confirm by
            // accident.
            return this.ShowMessageBox(owner, formatMessage, args, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
        }

        /// <summary>
        /// Questionのコンポジット化処理
        /// </summary>
        protected System.Windows.Forms.DialogResult ShowCarefulQuestion(string caption, string formatMessage, params object[] args){
            return this.ShowMessageBox(caption, formatMessage, args, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
        }
        #endregion
        #endregion

        #region FormBase.Models処理

        protected Guide CreateGuide(string guideKey, string guideTitle, string guideDescription, string guideReference, string guideOthers) {
            // Every guide built here gets 0 as its first constructor argument; the other values
            // are passed through unchanged.
            return new Guide(0, guideKey, guideTitle, guideDescription, guideReference, guideOthers);
        }

        protected belrafen.Models.Message CreateMessage(string messageKey, string messageText, string messageCope) {
            // Like CreateGuide, this passes 0 as the first argument and the given key, text and
            // cope values unchanged.
            return new belrafen.Models.Message(0, messageKey, messageText, messageCope);
        }
        #endregion

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合は true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing){
            // Disposes the component container only when it has been created, then lets the base
            // class release the form.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // FormBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(338, 290);
            this.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.KeyPreview = true;
            this.Name = "FormBase";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FormBase";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
