using System;
using System.Drawing;
using System.Windows.Forms;


namespace belrafen.Utilities.Graphics
{
    /// <summary>
    /// 描画操作のサポートを提供する静的メソッドとプロパティを公開します。
    /// </summary>
    /// <remarks>
    /// このクラスは継承できません。
    /// </remarks>
    [Serializable]
    public static class GraphicsHelper
    {
        /// <summary>
        /// レンダリングされたテキストのサイズを取得します。
        /// </summary>
        /// <param name="font">
        /// テキストに適用される <see cref="System.Drawing.Font"/>。
        /// </param>
        /// <param name="byteLength">
        /// 表示対象のテキストの byte 長。
        /// アルゴリズムの都合上、最大のバイト長を指定してください。
        /// </param>
        /// <returns>レンダリングされたテキストのサイズ。</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <para><paramref name="byteLength"/> パラメータが有効範囲外です。負の値を指定できません。</para>
        /// </exception>
        public static Size GetRenderingTextControlSize(Font font, int byteLength)
        {
            Size size = Size.Empty;
            // One 'X' stands for each byte of width, so a byteLength of 10 measures "XXXXXXXXXX".
            // A negative value throws ArgumentOutOfRangeException from the string constructor.
            string text = new string('X', byteLength);

            // The PictureBox only supplies a screen Graphics for measuring. Both are disposed
            // before the size is returned.
            using (PictureBox pictureBox = new PictureBox())
            {
                using (System.Drawing.Graphics graphics = pictureBox.CreateGraphics())
                {
                    TextRenderer.DrawText(graphics, text, font, new Point(0, 0), System.Drawing.SystemColors.ControlText);
                    size = TextRenderer.MeasureText(graphics, text, font);
                }
            }

            return size;
        }
    }
}
