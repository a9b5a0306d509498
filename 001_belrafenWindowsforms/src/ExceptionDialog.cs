#region using

using System;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace belrafen.Windows.forms {
    /// <summary>
    /// ExceptionFormを利用した、例外画面のダイアログ表示クラス。
    /// </summary>
    [Serializable]
    public class ExceptionDialog : IDisposable {

        /// <summary>
        /// 例外メッセージ画面のインスタンス
        /// </summary>
        protected ExceptionForm form;

        /// <summary>
        /// Form.Ownerプロパティを保持します。
        /// </summary>
        protected Form owner;

        /// <summary>
        /// インスタンスが破棄されたか否かを示します。
        /// </summary>
        protected bool disposed = false;
        
        #region コンストラクタ

        /// <summary>
        /// <see cref="ExceptionDialog"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="owner">呼び出し元のフォーム</param>
        public ExceptionDialog(Form owner) {
            // The form is created once here and reused by every Show call, so an icon or icon
            // setting applied by one call stays in effect for later calls on the same instance.
            this.form = new ExceptionForm();
            this.owner = owner;
        }
        #endregion

        #region デストラクタ
        
        /// <summary>
        /// <see cref="ExceptionDialog"/> クラスのインスタンスが
        /// アンマネージ リソースを解放し、
        /// その他の解放処理を行う前に、
        /// ガベージ コレクションによって呼び出されます。
        /// </summary>
        /// <remarks>
        /// デストラクタをC#で定義するとコンパイラがFinalizeをオーバーライドしたメソッドを生成します。
        /// C#ではFinalizeをオーバーライドして使う場合は必ずデストラクタで定義するよう推奨されています。
        /// </remarks>
        /// <seealso cref="GC"/>
        ~ExceptionDialog() {
            // The form belongs to the UI thread, so the finalizer thread leaves it alone.
            this.Dispose(false);
        }
        #endregion
        
        #region 公開プロパティ

        /// <summary>
        /// デフォルトで保存されるファイル名
        /// </summary>
        public String DefaultFileName {
            get { return this.form.DefaultFileName; }
            set { this.form.DefaultFileName = value; }
        }
        #endregion

        #region パブリックメソッド

        /// <summary>
        /// ダイアログを表示します。
        /// </summary>
        /// <param name="exception">表示する例外</param>
        public virtual void Show(Exception exception) {
            // A null owner is allowed. The owner is only disabled and re-enabled when one is
            // given.
            if (this.owner != null) {
                this.owner.Enabled = false;
            }

            this.form.Exception = exception;
            // ShowDialog blocks until the form closes, so the owner is re-enabled only after the
            // user dismisses it.
            this.form.ShowDialog(this.owner);

            if (this.owner != null) {
                this.owner.Enabled = true;
            }
        }

        /// <summary>
        /// アイコンを指定してダイアログを表示します。
        /// </summary>
        /// <param name="exception">表示する例外</param>
        /// <param name="icon">表示するアイコン</param>
        public virtual void Show(Exception exception, Icon icon) {
            // The icon is set before delegating, so the inner overload shows the form with it
            // already applied.
            this.form.Icon = icon;
            this.Show(exception);
        }

        /// <summary>
        /// アイコンの表示可否を指定してダイアログを表示します。
        /// </summary>
        /// <param name="exception">表示する例外</param>
        /// <param name="icon">表示するアイコン</param>
        /// <param name="showIcon">アイコンの表示可否</param>
        public virtual void Show(Exception exception, Icon icon, bool showIcon) {
            this.form.Icon = icon;
            this.Show(exception, showIcon);
        }

        /// <summary>
        /// アイコンの表示可否を指定してダイアログを表示します。
        /// </summary>
        /// <param name="exception">表示する例外</param>
        /// <param name="showIcon">アイコンの表示可否</param>
        public virtual void Show(Exception exception, bool showIcon) {
            // The taskbar entry follows the same flag as the title bar icon.
            this.form.ShowIcon = showIcon;
            this.form.ShowInTaskbar = showIcon;
            this.Show(exception);
        }
        #endregion

        #region プライベートメソッド

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        private void Dispose(bool disposing) {
            // Repeated calls dispose the form only once. After that the form is null, so any later
            // Show call on this instance fails.
            if (!this.disposed) {
                if (disposing) {
                    this.form.Dispose();
                    this.form = null;
                }
            }

            this.disposed = true;
        }
        #endregion

        #region パブリックメソッド

        /// <summary>
        /// アプリケーションが使用しているすべてのリソースを解放します。
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
            // The finalizer's work is already done here, so the GC does not need to run it.
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
