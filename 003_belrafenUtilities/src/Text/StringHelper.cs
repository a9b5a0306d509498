using System;


namespace belrafen.Utilities.Text
{
    /// <summary>
    /// 文字列の操作のサポートを提供する静的メソッドとプロパティを公開します。
    /// </summary>
    /// <remarks>
    /// このクラスは継承できません。
    /// </remarks>
    [Serializable]
    public static class StringHelper
    {
        /// <summary>
        /// 指定された文字列の左端から指定された数の文字を返すメソッドです。
        /// </summary>
        /// <param name="source">部分文字列を取得する文字列。</param>
        /// <param name="length">返す文字数。</param>
        /// <returns>指定された文字列の左端から指定された数の文字。</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <para><paramref name="length"/> パラメータが有効範囲外です。負の値を指定できません。</para>
        /// </exception>
        /// <remarks>
        /// パラメータ length が正の値ならば、関数は文字列の左から指定された文字数を返します。
        /// length が文字列の長さを超える値であるならば、文字列のすべてが返されます。
        /// length が 0 ならば、長さゼロの空の文字列が返されます。
        /// </remarks>
        public static string Left(string source, int length)
        {
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException("length", "length パラメータが不正です。");
            }

            // Math.Min lets a length past the end return the whole string: Left("abc", 5) gives
            // "abc".
            return source.Substring(0, Math.Min(source.Length, length));
        }

        /// <summary>
        /// 指定された文字列の右端から指定された数の文字を返すメソッドです。
        /// </summary>
        /// <param name="source">部分文字列を取得する文字列。</param>
        /// <param name="length">返す文字数。</param>
        /// <returns>指定された文字列の右端から指定された数の文字。</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <para><paramref name="length"/> パラメータが有効範囲外です。負の値を指定できません。</para>
        /// </exception>
        /// <remarks>
        /// パラメータ <paramref name="length"/> が正の値ならば、関数は文字列の右から指定された文字数を返します。
        /// <paramref name="length"/> が文字列の長さを超える値であるならば、文字列のすべてが返されます。
        /// <paramref name="length"/> が 0 ならば、長さゼロの空の文字列が返されます。
        /// </remarks>
        public static string Right(string source, int length)
        {
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException("length", "length パラメータが不正です。");
            }

            // Math.Max clamps the start to zero. Right("abcde", 2) starts at 3 and gives "de", and
            // Right("ab", 5) gives "ab".
            int position = Math.Max(0, source.Length - length);
            return source.Substring(position);
        }

        /// <summary>
        /// 指定された文字列が小文字のみで構成されているかどうかを確認します。
        /// </summary>
        /// <param name="value">評価する文字列。</param>
        /// <returns>
        /// 指定された文字列が小文字のみで構成されている場合は true。
        /// そうでない場合は false。
        /// </returns>
        public static bool IsLowerOnly(string value)
        {
            if (value == null)
            {
                return false;
            }
            // An empty string does not count as lower-case only. The same holds for null, and in
            // the three checks below.
            if (value.Length == 0)
            {
                return false;
            }

            for (int i = 0, length = value.Length; i < length; i++)
            {
                // Each UTF-16 character must pass, so a digit or a space makes the result false:
                // "abc1" gives false.
                if (!char.IsLower(value, i))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 指定された文字列が大文字のみで構成されているかどうかを確認します。
        /// </summary>
        /// <param name="value">評価する文字列。</param>
        /// <returns>
        /// 指定された文字列が大文字のみで構成されている場合は true。
        /// そうでない場合は false。
        /// </returns>
        public static bool IsUpperOnly(string value)
        {
            if (value == null)
            {
                return false;
            }
            if (value.Length == 0)
            {
                return false;
            }

            for (int i = 0, length = value.Length; i < length; i++)
            {
                if (!char.IsUpper(value, i))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 指定された文字列が数字のみで構成されているかどうかを確認します。
        /// </summary>
        /// <param name="value">評価する文字列。</param>
        /// <returns>
        /// 指定された文字列が数字のみで構成されている場合は true。
        /// そうでない場合は false。
        /// </returns>
        public static bool IsNumberOnly(string value)
        {
            if (value == null)
            {
                return false;
            }
            if (value.Length == 0)
            {
                return false;
            }

            for (int i = 0, length = value.Length; i < length; i++)
            {
                // char.IsNumber is not limited to 0-9. Full-width digits such as "１２" also pass.
                if (!char.IsNumber(value, i))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 指定された文字列が文字 (アルファベット) のみで構成されているかどうかを確認します。
        /// </summary>
        /// <param name="value">評価する文字列。</param>
        /// <returns>
        /// 指定された文字列が文字 (アルファベット) のみで構成されている場合は true。
        /// そうでない場合は false。
        /// </returns>
        public static bool IsLetterOnly(string value)
        {
            if (value == null)
            {
                return false;
            }
            if (value.Length == 0)
            {
                return false;
            }

            for (int i = 0, length = value.Length; i < length; i++)
            {
                // char.IsLetter accepts any Unicode letter, so kana and kanji such as "あ" pass as
                // well as the alphabet.
                if (!char.IsLetter(value, i))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// SQL 文で使われる特殊文字をエスケープするメソッドです。
        /// </summary>
        /// <param name="value">SQL で使われる特殊文字をエスケープする文字列。</param>
        /// <returns>SQL で使われる特殊文字をエスケープした文字列。</returns>
        /// <remarks>
        /// ' (単一引用符) 内の特殊文字を [ ] (角括弧) で囲えば、特殊な操作をせずシングルクォーテーション内で使用できます。
        /// しかし ' (単一引用符) のみ特別な処理を行わなければなりません。
        /// </remarks>
        public static string Escape(string value)
        {
            // Null and empty input both return an empty string, never null.
            if (value == null || value.Length == 0)
            {
                return String.Empty;
            }

            string[] masks = new string[] {
                "[",
                "_",
                "~",
                "(",
                ")",
                "#",
                @"\",
                "/",
                "=",
                ">",
                "<",
                "+",
                "-",
                "*",
                "%",
                "&",
                "|",
                "^",
                "'",
                '"'.ToString(),
            };

            string retValue = value;
            foreach (string text in masks)
            {
                // A single quote is doubled rather than bracketed, so "it's" becomes "it''s".
                if (text == "'")
                {
                    retValue = retValue.Replace(text, "'" + text);
                }
                else
                {
                    // Every other listed character is wrapped in brackets; for example, "50%"
                    // becomes "50[%]". '[' comes first in the list and ']' is not in it, so
                    // brackets added by later passes are never wrapped again.
                    retValue = retValue.Replace(text, "[" + text + "]");
                }
            }

            return retValue;
        }
    }
}
