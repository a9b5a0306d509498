namespace belrafen.Controls
{
    /// <summary>
    /// ButtonText を表示文字列とするボタンです。
    /// </summary>
    public class Button : System.Windows.Forms.Button
    {
        /// <summary>
        /// ボタンに表示する文字列
        /// </summary>
        public string ButtonText
        {
            get { return this.Text; }
            set { this.Text = value; }
        }
    }
}
