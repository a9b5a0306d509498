namespace belrafen.Windows.forms
{
    partial class ProgressDialog
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private belrafen.Controls.Button btnCancel;
        private System.ComponentModel.BackgroundWorker bgwWorker;
        private System.Windows.Forms.ProgressBar pbProgressBar;
        private System.Windows.Forms.Label lblProgressMessage;
        private System.Windows.Forms.Label lblProcessMessage;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.pbProgressBar = new System.Windows.Forms.ProgressBar();
            this.lblProgressMessage = new System.Windows.Forms.Label();
            this.btnCancel = new belrafen.Controls.Button();
            this.bgwWorker = new System.ComponentModel.BackgroundWorker();
            this.lblProcessMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // pbProgressBar
            // 
            this.pbProgressBar.Location = new System.Drawing.Point(12, 47);
            this.pbProgressBar.MarqueeAnimationSpeed = 75;
            this.pbProgressBar.Name = "pbProgressBar";
            this.pbProgressBar.Size = new System.Drawing.Size(347, 23);
            this.pbProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pbProgressBar.TabIndex = 0;
            // 
            // lblProgressMessage
            // 
            this.lblProgressMessage.AutoSize = true;
            this.lblProgressMessage.Location = new System.Drawing.Point(13, 83);
            this.lblProgressMessage.Name = "lblProgressMessage";
            this.lblProgressMessage.Size = new System.Drawing.Size(113, 12);
            this.lblProgressMessage.TabIndex = 1;
            this.lblProgressMessage.Text = "100%完了しました。";
            // 
            // btnCancel
            // 
            this.btnCancel.ButtonText = "中止";
            this.btnCancel.Enabled = true;
            this.btnCancel.Location = new System.Drawing.Point(289, 80);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(70, 20);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // bgwWorker
            // 
            this.bgwWorker.WorkerReportsProgress = true;
            this.bgwWorker.WorkerSupportsCancellation = true;
            this.bgwWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwWorker_ProgressChanged);
            this.bgwWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwWorker_RunWorkerCompleted);
            // 
            // lblProcessMessage
            // 
            this.lblProcessMessage.Location = new System.Drawing.Point(13, 13);
            this.lblProcessMessage.Name = "lblProcessMessage";
            this.lblProcessMessage.Size = new System.Drawing.Size(346, 24);
            this.lblProcessMessage.TabIndex = 3;
            this.lblProcessMessage.Text = "○○を××しています。\r\naaaa\r\n";
            this.lblProcessMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ProgressDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(371, 109);
            this.ControlBox = false;
            this.Controls.Add(this.lblProcessMessage);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblProgressMessage);
            this.Controls.Add(this.pbProgressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(387, 143);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(387, 143);
            this.Name = "ProgressDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "処理中です。しばらくお待ちください。";
            this.Shown += new System.EventHandler(this.ProgressDialog_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
