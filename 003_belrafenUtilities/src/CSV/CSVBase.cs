/*
 * Holds the delimiter, the quote marks and the text encoding used for CSV text. CSVReader derives
 * from it and reads these protected fields directly while opening files and splitting lines.
 * Defaults are a comma, a double quote at both ends of a cell, and Encoding.Default.
 */
namespace belrafen.Utilities.CSV
{
    using System.Text;

    public abstract class CSVBase
    {
        #region - - - - - CSVBase variables - - - - - 

        /// <summary>
        /// Searched for as a string with IndexOf by CSVReader.SplitRow, not as a single char.
        /// </summary>
        protected string separate = ",";
        protected string startQuotationMark = "\"";
        protected string endQuotationMark = "\"";
        protected Encoding encoding = Encoding.Default;

        #endregion - - - - - CSVBase variables - - - - -

        #region - - - - - CSVBase properties - - - - -

        /// <summary>
        /// 区切り文字（文字列）にセットします。<c>空ではない文字列</c>が指定可能です。
        /// </summary>
        public string Separate
        {
            // Stores any value, without the length check the quote-mark setters make.
            set
            {
                this.separate = value;
            }

            get
            {
                return this.separate;
            }
        }

        /// <summary>
        /// セル開始文字（文字列）にセットします。<c>長さが 1 の文字列または null</c>が指定可能です。
        /// </summary>
        public string StartQuotationMark
        {
            // Only lengths above 1 are rejected, so null and the empty string are both accepted;
            // SplitRow compares a one-character string against this mark, so with either of them
            // no cell is taken as quoted.
            set
            {
                if (value != null && value.Length > 1)
                {
                    throw new System.ArgumentException("長さが 1 または null の文字列を指定してください。", "value");
                }

                this.startQuotationMark = value;

            }

            get
            {
                return this.startQuotationMark;
            }
        }

        /// <summary>
        /// セル終了文字（文字列）にセットします。<c>長さが 1 の文字列または null</c>が指定可能です。
        /// </summary>
        public string EndQuotationMark
        {
            // SplitRow puts this mark in front of the separator to find where a quoted cell stops.
            set
            {
                if (value != null && value.Length > 1)
                {
                    throw new System.ArgumentException("長さが 1 または null の文字列を指定してください。", "value");
                }

                this.endQuotationMark = value;
            }

            get
            {
                return this.endQuotationMark;
            }
        }

        /// <summary>
        /// テキストエンコーディング （<see cref="System.Text.Encoding"/>） にセットします。
        /// </summary>
        public Encoding Encoding
        {
            // Read passes this to its StreamReader, so a change takes effect on the next Read
            // call.
            set
            {
                this.encoding = value;
            }

            get
            {
                return this.encoding;
            }
        }


        #endregion - - - - - CSVBase properties - - - - -
    }
}
