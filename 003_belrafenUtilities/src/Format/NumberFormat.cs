/*
 * Builds .NET custom numeric format strings from an integer digit count and a decimal digit count,
 * for use with ToString or String.Format. The integer part is written as '#' placeholders ending
 * in '0', or only '#' placeholders. Optional thousands commas are inserted by counting digits from
 * the right, and a '.' with decimal placeholders follows when decimalLength is positive. The
 * three-argument overload builds the same string as the four-argument one with isShowZero set to
 * true.
 */
using System;
using System.Text;

namespace belrafen.Utilities.Format
{
    /// <summary>
    /// 数値フォーマットに関する書式を作成するメソッドを提供します。
    /// </summary>
    public static class NumberFormat
    {
        /// <summary>
        /// 0 を表す文字情報。
        /// </summary>
        private const char Zero = '0';
        /// <summary>
        /// # を表す文字情報。
        /// </summary>
        private const char Sharp = '#';
        /// <summary>
        /// , を表す文字情報。
        /// </summary>
        private const char Comma = ',';
        /// <summary>
        /// . を表す文字情報。
        /// </summary>
        private const char Period = '.';

        #region 数値フォーマット作成処理
        /// <summary>
        /// 10進数値の書式を作成します。
        /// </summary>
        /// <param name="integerLength">整数部桁数。</param>
        /// <param name="decimalLength">小数部桁数。</param>
        /// <param name="isShowSeparator">3桁ごとにコンマを表示するかどうか。</param>
        /// <returns>10進数値の書式文字列。</returns>
        /// <example>
        /// <code>
        /// 【作成例：書式指定】 
        /// string format = NumberFormat.CreateNumberFormat(4,2,true);  
        /// 変数formatには、「#,##0.00」という値が戻る
        /// </code>
        /// </example>
        [Obsolete("このメソッドはそのうち削除される可能性があります。引数が4つあるほうを使用してください。")]
        public static string CreateNumberFormat(int integerLength, int decimalLength, bool isShowSeparator)
        {
            if (integerLength <= 0)
            {
                // At least one integer digit is required, so zero or a negative count throws
                // before anything is built.
                throw new ArgumentOutOfRangeException("integerLength");
            }

            string beforePointFormat;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            try
            {
                // This makes integerLength - 1 '#' characters, and the '0' appended next is the
                // units digit, so 4 gives "###0".
                beforePointFormat = string.Empty.PadLeft(integerLength - 1, Sharp);

                sb.AppendFormat("{0}{1}", beforePointFormat, Zero);

                if (isShowSeparator)
                {
                    // 3桁毎に 「,」 を挿入
                    int count = 0;
                    // i runs leftwards from the last integer position, and a comma goes in after
                    // every third digit counted from the right. Inserting at i + 1, from right to
                    // left, leaves the positions still to be visited unchanged. Example: 7 digits
                    // turn "######0" into "####,##0" and then into "#,###,##0".
                    for (int i = integerLength - 1; i >= 0; i--)
                    {
                        if (count != 0 && (count % 3) == 0)
                        {
                            sb.Insert(i + 1, Comma);
                        }
                        count++;
                    }
                }

                if (decimalLength > 0)
                {
                    sb.Append(Period);
                    // Adds decimalLength '0' characters, so trailing decimal zeros always print. A
                    // decimalLength of zero or less adds no point at all.
                    sb.Append(string.Empty.PadRight(decimalLength, Zero));
                }

                return sb.ToString();
            }
            finally
            {
                beforePointFormat = null;
                sb = null;
            }
        }

        /// <summary>
        /// 10進数値の書式を作成します。
        /// </summary>
        /// <param name="integerLength">整数部桁数。</param>
        /// <param name="decimalLength">小数部桁数。</param>
        /// <param name="isShowSeparator">3桁ごとにコンマを表示するかどうか。</param>
        /// <param name="isShowZero">先頭の0を表示するかどうか。</param>
        /// <returns>10進数値の書式文字列。</returns>
        /// <example>
        /// <code>
        /// 【作成例：書式指定】 
        /// string format = NumberFormat.CreateNumberFormat(4,2,true,true);  
        /// 変数formatには、「#,##0.00」という値が戻る
        /// </code>
        /// </example>
        public static string CreateNumberFormat(int integerLength, int decimalLength, bool isShowSeparator, bool isShowZero)
        {
            if (integerLength <= 0)
            {
                throw new ArgumentOutOfRangeException("integerLength");
            }

            string beforePointFormat = null;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            try
            {

                // 先頭ゼロを表示
                if (isShowZero)
                {
                    // With isShowZero the units place is '0', so 0.5 formatted with "#,##0.00"
                    // prints "0.50".
                    beforePointFormat = string.Empty.PadLeft(integerLength - 1, Sharp);
                    sb.AppendFormat("{0}{1}", beforePointFormat, Zero);
                }
                else
                {
                    // Without it every integer place is '#', so 4 gives "####" and a zero integer
                    // part prints nothing before the point, for example ".5".
                    beforePointFormat = string.Empty.PadLeft(integerLength, Sharp);
                    sb.Append(beforePointFormat);
                }

                if (isShowSeparator)
                {
                    // 3桁毎に 「,」 を挿入
                    int count = 0;
                    for (int i = integerLength - 1; i >= 0; i--)
                    {
                        if (count != 0 && (count % 3) == 0)
                        {
                            // The string is integerLength characters long in both branches, so the
                            // same comma positions apply; (4, 2, true, false) gives "#,###.##".
                            sb.Insert(i + 1, Comma);
                        }
                        count++;
                    }
                }

                if (decimalLength > 0)
                {
                    sb.Append(Period);
                    // 少数ゼロを表示
                    if (isShowZero)
                    {
                        sb.Append(string.Empty.PadRight(decimalLength, Zero));
                    }
                    else
                    {
                        // '#' decimal places drop trailing zeros, so 1.5 with "#,###.##" prints
                        // "1.5".
                        sb.Append(string.Empty.PadRight(decimalLength, Sharp));
                    }

                }

                return sb.ToString();
            }
            finally
            {
                beforePointFormat = null;
                sb = null;
            }
        }
        #endregion
    }
}
