using System;
using System.Linq;
using System.Text;


namespace belrafen.Utilities.Text
{
    /// <summary>
    /// 文字列を byte (半角) 単位で操作するサポートを提供する静的メソッドとプロパティを公開します。
    /// </summary>
    /// <remarks>
    /// バイト単位の文字列操作には文字コードによって長さが変化するため、 <see cref="System.Text.Encoding"/> が必要です。
    /// このクラスは継承できません。
    /// </remarks>
    [Serializable]
    public static class ByteString
    {
        /// <summary>
        /// Shift-JIS (ANSI) 文字コードを表します。
        /// </summary>
        public static readonly Encoding ShiftJIS = Encoding.GetEncoding(shiftJISCodePage);

        /// <summary>
        /// UTF-8 文字コードを表します。
        /// </summary>
        public static readonly Encoding UTF8 = Encoding.UTF8;

        /// <summary>
        /// UTF-16 / Unicode 文字コードを表します。
        /// </summary>
        public static readonly Encoding Unicode = Encoding.Unicode;

        /// <summary>
        /// UTF-16 Big Endian 文字コードを表します。
        /// </summary>
        public static readonly Encoding BigEndianUnicode = Encoding.BigEndianUnicode;

        /// <summary>
        /// 指定された文字コードにおける指定の文字列の byte 長 (半角単位の文字列長) を取得するメソッドです。
        /// </summary>
        /// <param name="encoding">byte 長の取得のために使用する文字コード。</param>
        /// <param name="value">byte 長を取得する文字列。</param>
        /// <returns>指定された文字コードにおける指定の文字列の byte 長。</returns>
        /// <exception cref="System.Exception"><para>この操作に失敗しました。</para></exception>
        public static int LengthB(Encoding encoding, string value)
        {
            try
            {
                // Example in Shift-JIS: "ｱあA" counts 1 + 2 + 1 = 4 bytes. A null value throws
                // ArgumentNullException from GetByteCount.
                int result = encoding.GetByteCount(value);
                return result;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 指定された文字コード (Shift-JIS (ANSI)) における指定の文字列の byte 長 (半角単位の文字列長) を取得するメソッドです。
        /// </summary>
        /// <param name="value">byte 長を取得する文字列。</param>
        /// <returns>指定された文字コードにおける指定の文字列の byte 長。</returns>
        /// <exception cref="System.Exception">
        /// <para>この操作に失敗しました。</para>
        /// </exception>
        public static int LengthB(string value)
        {
            try
            {
                return LengthB(ShiftJIS, value);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 指定された文字コードにおける指定の文字列の byte 配列を取得するメソッドです。
        /// </summary>
        /// <param name="encoding">byte 配列を返すために使用する文字コード。</param>
        /// <param name="value">byte 配列に変換する文字列。</param>
        /// <returns>指定された文字コードにおける指定の文字列の byte 配列。</returns>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="encoding"/> パラメータが null (Nothing in Visual Basic) 参照です。</para>
        /// </exception>
        /// <exception cref="System.Exception">
        /// <para>この操作に失敗しました。</para>
        /// </exception>
        public static byte[] Bytes(Encoding encoding, string value)
        {
            try
            {
                return encoding.GetBytes(value);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 指定された文字コード (Shift-JIS (ANSI)) における指定の文字列の byte 配列を取得するメソッドです。
        /// </summary>
        /// <param name="value">byte 配列に変換する文字列。</param>
        /// <returns>指定された文字コードにおける指定の文字列の byte 配列。</returns>
        /// <exception cref="System.Exception">
        /// <para>この操作に失敗しました。</para>
        /// </exception>
        public static byte[] Bytes(string value)
        {
            try
            {
                return Bytes(ShiftJIS, value);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 指定された文字コードの指定の byte 配列から文字列を取得するメソッドです。
        /// </summary>
        /// <param name="encoding">文字列に変換するために使用する文字コード。</param>
        /// <param name="value">文字列に変換する byte 配列。</param>
        /// <returns>指定された文字コードの指定の byte 配列から変換された文字列。</returns>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="encoding"/> パラメータが null (Nothing in Visual Basic) 参照です。</para>
        /// <para><paramref name="value"/> パラメータが null (Nothing in Visual Basic) 参照です。</para>
        /// </exception>
        /// <exception cref="System.Exception">
        /// <para>この操作に失敗しました。</para>
        /// </exception>
        public static string String(Encoding encoding, byte[] value)
        {
            try
            {
                return encoding.GetString(value);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 指定された文字コード (Shift-JIS (ANSI)) の指定の byte 配列から文字列を取得するメソッドです。
        /// </summary>
        /// <param name="value">文字列に変換する byte 配列。</param>
        /// <returns>指定された文字コードの指定の byte 配列から変換された文字列。</returns>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="value"/> パラメータが null (Nothing in Visual Basic) 参照です。</para>
        /// </exception>
        /// <exception cref="System.Exception">
        /// <para>この操作に失敗しました。</para>
        /// </exception>
        public static string String(byte[] value)
        {
            try
            {
                return ShiftJIS.GetString(value);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 指定された文字コードにおける指定の文字列を指定バイト長を超えないよう左から抽出するメソッドです。
        /// </summary>
        /// <param name="value">抽出する対象である文字列。</param>
        /// <param name="totalByte">抽出する最大の長さ (バイト単位)。</param>
        /// <returns>指定バイト長を超えない部分の左からの指定の文字列。</returns>
        /// <exception cref="System.Exception">
        /// <para>この操作に失敗しました。</para>
        /// </exception>
        public static string LeftB(string value, int totalByte)
        {
            try
            {
                // A value already within the limit is returned as is, so an empty string with a
                // totalByte of zero or more comes back unchanged. A negative totalByte skips this,
                // and the loop below then returns an empty string.
                if (LengthB(value) <= totalByte)
                {
                    return value;
                }
			
                StringBuilder s1 = new StringBuilder();
                StringBuilder s2 = new StringBuilder();

				for (int i = 0; i < value.Length; i++)
				{
					// s2 holds the accepted prefix plus one candidate character. When that would
					// pass the limit the loop stops, so a two-byte character is never split.
					// Example: LeftB("あいう", 5) gives "あい", which is 4 bytes, one short of the
					// limit.
					if (LengthB(s2.Append(value.Substring(i, 1)).ToString()) > totalByte)
					{
						break;
					}

                    s1.Append(value.Substring(i, 1));
					// s2 is rebuilt from s1 so that the next test covers the accepted prefix plus
					// exactly one new character.
					s2 = new StringBuilder(s1.ToString());
				}

                return s1.ToString();
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 指定された文字コードにおける指定の文字列を指定バイト長を超えないよう右から抽出するメソッドです。
        /// </summary>
        /// <param name="value">抽出する対象である文字列。</param>
        /// <param name="totalByte">抽出する最大の長さ (バイト単位)。</param>
        /// <returns>指定バイト長を超えない部分の右からの指定の文字列。</returns>
        /// <exception cref="System.Exception">
        /// <para>この操作に失敗しました。</para>
        /// </exception>
        public static string RightB(string value, int totalByte)
        {
            try
            {
                if (LengthB(value) <= totalByte)
                {
                    return value;
                }

                StringBuilder s1 = new StringBuilder();
                StringBuilder s2 = new StringBuilder();

                for (int i = value.Length - 1; i >= 0; i--)
                {
                    // Here s2 collects characters in reverse order. Only its byte count is used,
                    // and that count does not depend on order. Example: RightB("あいう", 5) gives
                    // "いう".
                    if (LengthB(s2.Append(value.Substring(i, 1)).ToString()) > totalByte)
                    {
                        break;
                    }

                    // Inserting at the front keeps s1 in the original order.
                    s1.Insert(0, value.Substring(i, 1));
                    s2 = new StringBuilder(s1.ToString());
                }

                return s1.ToString();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 指定された文字コードにおける指定の文字列を指定バイト長に満たない部分を指定の文字列で右寄する処理です。
        /// 指定バイト長を超える場合は左から指定バイト長まで抽出します。
        /// </summary>
        /// <param name="value">左寄させる文字列。</param>
        /// <param name="totalByte">指定の文字列を右寄させる長さ。</param>
        /// <param name="paddingChar">埋め込みに使用する文字。</param>
        /// <returns>指定の文字列をバイト長まで右寄させた文字列。または指定の文字列の指定バイト長までの部分。</returns>
        /// <exception cref="System.Exception">
        /// <para>この操作に失敗しました。</para>
        /// </exception>
        public static string PadRightB(string value, int totalByte, char paddingChar)
        {
            try
            {
                int length = totalByte - LengthB(value);
                // A value longer than totalByte is cut from the left, with no padding.
                if (length < 0)
                {
                    return LeftB(value, totalByte);
                }
                // The padding holds gap divided by bytes-per-character characters. A two-byte
                // padding character with an odd gap therefore leaves the result one byte short:
                // PadRightB("AB", 5, '＊') gives "AB＊", 4 bytes. With a space, PadRightB("あ", 5, '
                // ') gives "あ" plus three spaces.
                return LeftB(value + ByteString.Parse(paddingChar, length), totalByte);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 指定された文字コードにおける指定の文字列を指定バイト長に満たない部分を指定の文字列で左寄する処理です。
        /// 指定バイト長を超える場合は右から指定バイト長まで抽出します。
        /// </summary>
        /// <param name="value">右寄させる文字列。</param>
        /// <param name="totalByte">指定の文字列を左寄させる長さ。</param>
        /// <param name="paddingChar">埋め込みに使用する文字。</param>
        /// <returns>指定の文字列をバイト長まで左寄させた文字列。または指定の文字列の指定バイト長までの部分。</returns>
        /// <exception cref="System.Exception">
        /// <para>この操作に失敗しました。</para>
        /// </exception>
        public static string PadLeftB(string value, int totalByte, char paddingChar)
        {
            try
            {
                int length = totalByte - LengthB(value);
                if (length < 0)
                {
                    // A value longer than totalByte keeps its rightmost bytes, so
                    // PadLeftB("123456", 4, '0') gives "3456".
                    return RightB(value, totalByte);
                }
                // Example: PadLeftB("12", 5, '0') gives "00012". Two-byte padding characters fall
                // short on an odd gap, the same as in PadRightB.
                return RightB(Parse(paddingChar, length) + value, totalByte);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 指定された文字列で指定のバイト長の文字列を取得するメソッドです。
        /// </summary>
        /// <param name="charactor">文字列にパースさせる文字。</param>
        /// <param name="totalByte">文字列にパースさせる文字を繰り返す長さ。</param>
        /// <returns>指定された文字列を指定のバイト長に繰り返した文字列。</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <para><paramref name="totalByte"/> パラメータが有効範囲外です。負の値を指定できません。</para>
        /// </exception>
        /// <exception cref="System.Exception">
        /// <para>この操作に失敗しました。</para>
        /// </exception>
        public static string Parse(char charactor, int totalByte)
        {
            try
            {
                if (totalByte < 0)
                {
                    throw new ArgumentOutOfRangeException("totalByte", "totalByte パラメータが有効範囲外です。");
                }
                if (totalByte == 0)
                {
                    return string.Empty;
                }
                int textLength = LengthB(charactor.ToString());
                // Integer division drops any remainder, so Parse('＊', 5) returns two characters, 4
                // bytes, not 5.
                int repeat = (totalByte / textLength);
                string result = new string(charactor, repeat);
                return result;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Code page 932 is the Windows Shift-JIS code page. In it, half-width characters take one
        /// byte and full-width characters take two.
        /// </summary>
        private const int shiftJISCodePage = 932;
    }
}
