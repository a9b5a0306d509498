/*
 * Works out dates relative to a month (first and last day, first and last date not in a supplied
 * holiday list, the n-th given weekday), renders dates as Gregorian or Japanese-era text, and
 * measures the gap between two dates in a chosen unit. The (year, month) overloads do the work,
 * and the DateTime overloads only pass Year and Month through, so the day and time of the input
 * are ignored. GetFirstDate and GetLastDate turn an invalid year or month into DateTime.MinValue
 * instead of throwing, and the business-date and weekday methods build on that result. Both
 * formatters share one layout routine. The Japanese one then swaps the leading era name using the
 * rows of japaneseEraNames.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using belrafen.Utilities.Number;

namespace belrafen.Utilities.Date
{
    /// <summary>
    /// 日付型に関する操作を行うメソッドを提供します。
    /// </summary>
    [Serializable()]
    public static class DateTimeHelper
    {
        /// <summary>
        /// <b>DateTimeHelper</b> クラスで使用する定数を格納します。
        /// </summary>
        private static string[,] japaneseEraNames =  
        {
            // 0:漢字  1:漢字1文字  2:アルファベット表記  3:表記なし
            { "明治", "大正", "昭和", "平成", "令和" },
            { "明", "大", "昭", "平", "令" },
            { "M", "T", "S", "H", "R" },
            { "", "", "", "", "" }
        };

        #region 最初または最後の日付を求めるメソッド
        #region 月の 1 日を求める関数
        #region 年月を指定して 1 日を求める関数
        /// <summary>
        /// <b>Year</b> と <b>Month</b> の値で指定した月の1日目を求める処理。
        /// </summary>
        /// <param name="year">年として扱われる0から9999までの数値。</param>
        /// <param name="month">月として扱われる1から12までの数値。</param>
        /// <returns>
        /// 引数 <b>year</b> および <b>month</b> で指定された月の 1 日目を表す <b>DateTime</b>。
        /// </returns>
        public static DateTime GetFirstDate(int year, int month)
        {
            // DateTime accepts years 1 to 9999 and months 1 to 12. Anything else throws
            // ArgumentOutOfRangeException, which the catch turns into DateTime.MinValue; for
            // example, (2024, 13) gives MinValue.
            try
            {
                return new DateTime(year, month, 1);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }
        #endregion

        #region DateTime 値から月の 1 日を求める関数
        /// <summary>
        /// 指定した<b>DateTime</b>の年月の1日目を求める処理。
        /// </summary>
        /// <param name="value"><b>DateTime</b>構造体。</param>
        /// <returns>指定された <b>DateTime </b>構造体の月の 1 日を表す日付</returns>
        public static DateTime GetFirstDate(DateTime value)
        {
            try
            {
                // Only Year and Month are used, so 2024-06-15 14:30 gives 2024-06-01 00:00 with
                // the time dropped.
                return GetFirstDate(value.Year, value.Month);
            }
            catch
            {
                throw;
            }
        }
        #endregion
        #endregion

        #region 月の末日を求める関数
        #region 年月を指定して末日を求める関数
        /// <summary>
        /// <b>Year</b> と <b>Month</b> の値で指定した月の末日を求める処理。
        /// </summary>
        /// <param name="year">年として扱われる0から9999までの数値</param>
        /// <param name="month">月として扱われる1から12までの数値</param>
        /// <returns>引数 <b>year</b> および <b>month</b> で指定された月の末日を表す <b>DateTime</b>。</returns>
        public static DateTime GetLastDate(int year, int month)
        {
            try
            {
                // For December 9999 the date is built directly with day 31, which is also the day
                // count DaysInMonth reports, so the result is 9999-12-31.
                if ((year == DateTime.MaxValue.Year) && (month == DateTime.MaxValue.Month))
                {
                    return new DateTime(year, month, 31);
                }
                else
                {
                    // The month's day count gives the last day; for February 2024 that is 2024-02-29.
                    // An invalid year or month throws into the catch below.
                    return new DateTime(year, month, DateTime.DaysInMonth(year, month));
                }
            }
            catch
            {
                // Any invalid year or month lands here and yields DateTime.MinValue instead of an
                // exception.
                return DateTime.MinValue;
            }
        }
        #endregion

        #region DateTime 値から月の末日を求める関数
        /// <summary>
        /// 指定した<b>DateTime</b>の年月の末日を求める処理。
        /// </summary>
        /// <param name="value"><b>DateTime</b>構造体。</param>
        /// <returns>指定された <b>DateTime </b>構造体の月の末日を表す日付</returns>
        public static DateTime GetLastDate(DateTime value)
        {
            try
            {
                return GetLastDate(value.Year, value.Month);
            }
            catch
            {
                throw;
            }
        }
        #endregion
        #endregion

        #region 月の(休日、祝日を除いた)最初の日付を求める
        #region 年月を指定して最初の営業日を求める関数
        /// <summary>
        /// <b>Year</b> と <b>Month</b> の値で指定した月の最初の平日（休日、祝日以外）を求める処理。
        /// </summary>
        /// <param name="year">年として扱われる0から9999までの数値</param>
        /// <param name="month">月として扱われる1から12までの数値</param>
        /// <param name="holidaies">WebServiceから取得した休日、祝日情報を格納したList型配列</param>
        /// <returns>指定した年月の最初の平日を DateTime で返します。平日がない場合は、DateTime.MinValue を返します。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="holidaies"/> が指定されていない場合
        ///  （null を参照しています。Nothing in Visual Basic）。</exception>
        public static DateTime GetFirstBusinessDate(int year, int month, List<DateTime> holidaies)
        {
            // 休日指定がnullの場合は例外
            if (holidaies == null)
            {
                // The null check runs before any date is computed, so a null list throws
                // ArgumentNullException even when the year or month is invalid.
                throw new ArgumentNullException("holidaies", "holidaies パラメータが null (Nothing in Visual Basic) 参照です。");
            }

            // 月の 1 日および末日を取得
            DateTime firstDateOfMonth = GetFirstDate(year, month);
            // If year or month is invalid, both bounds are DateTime.MinValue. The search then
            // either stops at once or, after one step, finds a one-day difference, so the method
            // returns MinValue in both cases.
            DateTime lastDateOfMonth = GetLastDate(year, month);
            // The search walks forward one day at a time while the date is in the list.
            // List.Contains compares whole DateTime values, so a holiday stored with a time of day
            // never matches these midnight dates. Only listed dates are skipped: a Saturday or
            // Sunday counts as a business date unless it is in the list. For example, with
            // 2024-01-01, 01-02 and 01-03 listed, January 2024 gives 2024-01-04.
            try
            {
                // 月の最初の日付を取得
                DateTime result = firstDateOfMonth;
                // 休日指定のListに月の最初の日付が設定されているか検索
                while (holidaies.Contains(result))
                {
                    // 設定されている場合は最初の日付を加算して再検索
                    result = result.AddDays(1);
                    // 最初の日付が月末日を越えた場合（その月に営業日無し）は MinValue を返す
                    if (result.Subtract(lastDateOfMonth).Days > 0)
                    {
                        // Stepping past the month's last day means every day of the month was
                        // listed. For example, 2024-02-29 + 1 = 2024-03-01, a positive one-day
                        // difference.
                        result = DateTime.MinValue;
                        break;
                    }
                }
                // Returns the first date not in the list, or DateTime.MinValue when there is none.
                return result;
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region DateTime 値から月の休日を除いた最初の日付を求める関数
        /// <summary>
        /// 指定した<b>DateTime</b>の年月から休日を除いた最初の日付を求める処理。
        /// </summary>
        /// <param name="value"><b>DateTime</b>構造体。</param>
        /// <param name="holidaies">WebServiceから取得した休日、祝日情報を格納したList型配列</param>
        /// <returns>
        /// 指定した日付の年月の最初の平日を DateTime で返します。平日がない場合は、DateTime.MinValue を返します。
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="holidaies"/> が指定されていない場合
        ///  （null を参照しています。Nothing in Visual Basic）。</exception>
        public static DateTime GetFirstBusinessDate(DateTime value, List<DateTime> holidaies)
        {
            // Only the year and month of value are used; its day and time have no effect.
            return GetFirstBusinessDate(value.Year, value.Month, holidaies);
        }
        #endregion

        #region 年月を指定して最後の平日を求める関数
        /// <summary>
        /// <b>Year</b> と <b>Month</b> の値で指定した月の最後の平日（休日、祝日以外）を求める処理。
        /// </summary>
        /// <param name="year">年として扱われる0から9999までの数値</param>
        /// <param name="month">月として扱われる1から12までの数値</param>
        /// <param name="holidaies">WebServiceから取得した休日、祝日情報を格納したList型配列</param>
        /// <returns>指定した年月の最後の平日を DateTime で返します。平日がない場合は、DateTime.MinValue を返します。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="holidaies"/> が指定されていない場合
        ///  （null を参照しています。Nothing in Visual Basic）。</exception>
        public static DateTime GetLastBusinessDate(int year, int month, List<DateTime> holidaies)
        {
            // 休日指定がnullの場合は例外
            if (holidaies == null)
            {
                throw new ArgumentNullException("holidaies", "holidaies パラメータが null (Nothing in Visual Basic) 参照です。");
            }

            // 月の 1 日および末日を取得
            DateTime firstDateOfMonth = GetFirstDate(year, month);
            // This mirrors GetFirstBusinessDate. The search starts at the month's last day and
            // steps backwards, and an invalid year or month again ends in DateTime.MinValue.
            DateTime lastDateOfMonth = GetLastDate(year, month);

            try
            {
                // 月の最終日付を取得
                DateTime result = lastDateOfMonth;
                // 休日指定のListに月の最終日付が設定されているか検索
                while (holidaies.Contains(result))
                {
                    // 設定されている場合は最終日付を減算して再検索
                    result = result.AddDays(-1);
                    // 最終日付が月初日より前の場合（その月に営業日無し）は MinValue を返す
                    if (result.Subtract(firstDateOfMonth).Days < 0)
                    {
                        // Stepping before the 1st means no unlisted date remains. For example,
                        // 2024-06-01 - 1 = 2024-05-31, a difference of -1 day.
                        result = DateTime.MinValue;
                        break;
                    }
                }
                // Example: with 2024-06-29 and 2024-06-30 listed, June 2024 returns 2024-06-28.
                return result;
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region DateTime 値から月の休日を除いた最後の日付を求める関数
        /// <summary>
        /// 指定した<b>DateTime</b>の年月から休日を除いた最後の日付を求める処理。
        /// </summary>
        /// <param name="value"><b>DateTime</b>構造体。</param>
        /// <param name="holidaies">WebServiceから取得した休日、祝日情報を格納したList型配列</param>
        /// <returns>
        /// 指定した日付の年月の最後の平日を DateTime で返します。平日がない場合は、DateTime.MinValue を返します。
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="holidaies"/> が指定されていない場合
        ///  （null を参照しています。Nothing in Visual Basic）。</exception>
        public static DateTime GetLastBusinessDate(DateTime value, List<DateTime> holidaies)
        {
            // Only the year and month of value are passed on.
            return GetLastBusinessDate(value.Year, value.Month, holidaies);
        }
        #endregion
        #endregion

        #region 第*曜日を求める関数
        /// <summary>
        /// 指定した年月の第<b>time</b>回目の指定された曜日に該当する日付を取得する処理。
        /// </summary>
        /// <param name="year">年として扱われる0から9999までの数値</param>
        /// <param name="month">月として扱われる1から12までの数値</param>
        /// <param name="time">第<b>time</b>回目とする回数。1から5の範囲。</param>
        /// <param name="dayOfWeek">第<b>dayOfWeek</b>曜日とする曜日</param>
        /// <returns>
        /// 指定した年月から第<b>time</b>回目の指定された曜日に該当する日付<b>DateTime</b>を返します。
        /// 取得した年月日が第<b>time</b>回目を越える場合には、例外で返します。
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="time"/> が 1～5 の間にない場合。
        /// この値がないと定義した回数目の繰り返しを求められないため、例外。</exception>
        /// <exception cref="ApplicationException">
        /// 指定した年月内に該当する日付が存在しない場合。</exception>
        public static DateTime GetDayOfWeekWithManyTimes(int year, int month, byte time, DayOfWeek dayOfWeek)
        {
            // 回数は 1 ～ 5 の間になかったら例外
            if (time < 1 || time > 5)
            {
                // time is a byte, so only 0 and values 6 to 255 reach this throw.
                throw new ArgumentOutOfRangeException("time", "time パラメータが有効範囲外です。");
            }

            // 変数初期化
            DateTime result = DateTime.MinValue;
            // 指定された月の 1 日を取得
            DateTime firstDateOfMonth = GetFirstDate(year, month);

            // 指定された月の 1 日と要求された曜日との差（「0」～「-6」か「6」～「1」のどちらか）を求める
            int diffFirstDayOfMonthOnDayOfWeek = dayOfWeek - firstDateOfMonth.DayOfWeek;

            // 指定された月の 1 日に差を加えて、要求された曜日の日付を求める
            DateTime firstDateOfDayOfWeek = firstDateOfMonth.AddDays(diffFirstDayOfMonthOnDayOfWeek);

            // 求められた要求曜日日付に 7 * 回数 の日数を加算する
            if (diffFirstDayOfMonthOnDayOfWeek < 0)
            {
                // 差が負の値ならTime回目の指定した曜日が来るまで加算
                result = firstDateOfDayOfWeek.AddDays(time * 7);
            }
            else
            {
                // 差が0または正の数ならTime-1回目の週数を加算
                result = firstDateOfDayOfWeek.AddDays((time - 1) * 7);
            }

            // 該当する日付が存在しない場合は、例外
            if ((result.Year != year) || (result.Month != month))
            {
                // A fifth occurrence that spills into the next month lands here. For example, the
                // 5th Monday of June 2024 would fall on 2024-07-01.
                throw new ApplicationException("指定された年月内には該当する日付が存在しません。");
            }

            // Example: June 2024 starts on a Saturday. For the 2nd Monday the difference is Monday
            // - Saturday = 1 - 6 = -5, so the start moves back to 2024-05-27. Because the
            // difference is negative, 2 * 7 days are added, giving 2024-06-10. For the 1st
            // Saturday the difference is 0, so (1 - 1) * 7 days are added to 2024-06-01.
            return result;
        }
        #endregion

        #region DateTime値から第*曜日を求める関数
        /// <summary>
        /// 指定した年月の第<b>time</b>回目の指定された曜日に該当する日付を取得する処理。
        /// </summary>
        /// <param name="date"><b>DateTime</b>構造体。</param>
        /// <param name="time">第<b>time</b>回目とする回数。1から5の範囲。</param>
        /// <param name="dayOfWeek">第<b>dayOfWeek</b>曜日とする曜日</param>
        /// <returns>指定した年月を含む、第<b>time</b>回目の指定された曜日に
        /// 該当する<b>DateTime</b>を返します。</returns>
        public static DateTime GetDayOfWeekWithManyTimes(DateTime date, byte time, DayOfWeek dayOfWeek)
        {
            // Only the year and month of date are used.
            return GetDayOfWeekWithManyTimes(date.Year, date.Month, time, dayOfWeek);
        }
        #endregion
        #endregion

        #region 日付を日本語表示の文字列に変換するメソッド
        #region 西暦日時を文字列に変換する関数
        /// <summary>
        /// 西暦日を文字列に変換する処理。
        /// </summary>
        /// <param name="value">出力する「西暦日」。</param>
        /// <param name="editingType">編集区分。</param>
        /// <param name="yearDigit">年を4桁に治すか2桁にするか。</param>
        /// <param name="formatPartFlags">出力するパート指定。年月日であれば「year + month + day」</param>
        /// <param name="isBlank">区切り文字の前後をスペースにするか。</param>
        /// <param name="isFrontZero">各値の前に「0」をつけるか。</param>
        /// <returns>指定条件の西暦日<b>String</b>を返します。</returns>
        public static string ToChristianDateString(DateTime value, EditingType editingType, ChristianEraYearDigit yearDigit,
            FormatPartFlags formatPartFlags, bool isBlank, bool isFrontZero)
        {
            // 年のフォーマットを確定（年度は常に先頭）
            string yearDigitString = new string('y', (int)yearDigit);

            // 各値の編集文字列を確定
            string formatString = isFrontZero ? "{0,2:00}" : "{0,2:G}";

            // StringBuilderの生成
            StringBuilder sb = new StringBuilder();

            // The numeric value of yearDigit is the number of 'y' characters in the custom year
            // format: 4 gives "yyyy" (2024) and 2 gives "yy" (24). Month and day use a composite
            // format of width 2. With isFrontZero, 5 becomes "05"; without it, 5 becomes " 5",
            // padded with a space.
            try
            {
                // The Kanji layout puts a unit mark after each chosen part. For 2024-06-05 with
                // all parts, "yyyy" and zero padding, the result is "2024年06月05日". With isBlank
                // the marks get spaces around them, giving "2024 年 06 月 05 日".
                if (editingType == EditingType.Kanji)
                {
                    if ((formatPartFlags & FormatPartFlags.Year) != 0)
                    {
                        sb.Append(value.ToString(yearDigitString));
                        sb.Append(isBlank ? " 年 " : "年");
                    }

                    if ((formatPartFlags & FormatPartFlags.Month) != 0)
                    {
                        sb.AppendFormat(formatString, value.Month);
                        sb.Append(isBlank ? " 月 " : "月");
                    }

                    if ((formatPartFlags & FormatPartFlags.Day) != 0)
                    {
                        sb.AppendFormat(formatString, value.Day);
                        sb.Append(isBlank ? " 日" : "日");
                    }
                }
                else
                {
                    // 文字列表記のセパレータを確定
                    string separator = string.Empty;
                    // Any editingType not listed here, apart from Kanji handled above, falls back
                    // to the slash separator.
                    switch (editingType)
                    {
                        case EditingType.Slash:
                            separator = "/";
                            break;

                        case EditingType.Period:
                            separator = ".";
                            break;

                        case EditingType.Space:
                            separator = " ";
                            break;

                        case EditingType.Empty:
                            separator = "";
                            break;

                        default:
                            separator = "/";
                            break;
                    }

                    // 区切り文字の前後にスペースを入れる場合
                    if (isBlank)
                    {
                        // With isBlank the separator gets a space on each side, so "/" becomes " /
                        // ". With Empty it becomes two spaces.
                        separator = " " + separator + " ";
                    }

                    // 年を格納
                    if ((formatPartFlags & FormatPartFlags.Year) != 0)
                    {
                        sb.Append(value.ToString(yearDigitString));

                        // 年以外を格納するのであれば、年の後にセパレータをつける
                        if ((formatPartFlags ^ FormatPartFlags.Year) != 0)
                        {
                            // XOR with Year clears the Year bit. A non-zero result means some
                            // other part is also requested, so a separator must follow the year.
                            sb.Append(separator);
                        }
                    }

                    // 月を格納
                    if ((formatPartFlags & FormatPartFlags.Month) != 0)
                    {
                        sb.AppendFormat(formatString, value.Month);

                        // 日を格納するのであれば、月の後にセパレータをつける
                        if ((formatPartFlags & FormatPartFlags.Day) != 0)
                        {
                            // The separator after the month depends only on Day. With Year and Day
                            // but no Month, the output is year, separator, day, for example
                            // "2024/05".
                            sb.Append(separator);
                        }
                    }

                    // 日を格納
                    if ((formatPartFlags & FormatPartFlags.Day) != 0)
                    {
                        // Example: with Slash, all three parts, "yyyy" and zero padding,
                        // 2024-06-05 becomes "2024/06/05".
                        sb.AppendFormat(formatString, value.Day);
                    }
                }

                // 編集結果の文字列を返す
                return sb.ToString();
            }
            finally
            {
                sb = null;
            }
        }
        #endregion

        #region 和日時を文字列に変換する関数
        /// <summary>
        /// 和日を文字列に変換する処理。
        /// </summary>
        /// <param name="value">出力する「和日」</param>
        /// <param name="editingType">編集区分。</param>
        /// <param name="eraFormat">編集後に元号文字を入れるかどうか</param>
        /// <param name="formatPartFlags">出力するパート指定。年月日であれば「year + month + day」</param>
        /// <param name="isBlank">区切り文字の前後をスペースにするか。</param>
        /// <param name="isFrontZero">各値の前に「0」をつけるか。</param>
        /// <returns>指定条件の和日<b>String</b>を返します。</returns>
        public static string ToJapaneseDateString(DateTime value, EditingType editingType, JapaneseEraFormat eraFormat,
            FormatPartFlags formatPartFlags, bool isBlank, bool isFrontZero)
        {
            // 年のフォーマットを確定（年度は常に先頭）
            string yearDigitString = null;
            // None drops the era and keeps only the two-digit year within the era. Otherwise the
            // "gg" era-name specifier comes first, followed by a space when isBlank is set.
            if (eraFormat == JapaneseEraFormat.None)
            {
                yearDigitString = "yy";
            }
            else
            {
                // スペースの有無で年のフォーマットを変更
                yearDigitString = isBlank ? "gg yy" : "ggyy";
            }

            // 各値の編集文字列を確定
            string formatString = isFrontZero ? "{0,2:00}" : "{0,2:G}";

            // 和日であることをDateTimeに通知
            CultureInfo ci = new CultureInfo("ja-JP");
            // Setting JapaneseCalendar on a ja-JP culture makes "gg" give the era name and "yy"
            // the year within that era instead of the Gregorian year. For example, 2024-06-05 with
            // "ggyy" gives "令和06".
            ci.DateTimeFormat.Calendar = new JapaneseCalendar();

            // StringBuilderの生成
            StringBuilder sb = new StringBuilder();

            try
            {
                if (editingType == EditingType.Kanji)
                {
                    if ((formatPartFlags & FormatPartFlags.Year) != 0)
                    {
                        sb.Append(value.ToString(yearDigitString, ci));
                        sb.Append(isBlank ? " 年 " : "年");
                    }

                    if ((formatPartFlags & FormatPartFlags.Month) != 0)
                    {
                        sb.AppendFormat(formatString, value.Month);
                        sb.Append(isBlank ? " 月 " : "月");
                    }

                    if ((formatPartFlags & FormatPartFlags.Day) != 0)
                    {
                        sb.AppendFormat(formatString, value.Day);
                        sb.Append(isBlank ? " 日" : "日");
                    }
                }
                else
                {
                    // 文字列表記のセパレータを確定
                    string separator = string.Empty;
                    switch (editingType)
                    {
                        case EditingType.Slash:
                            separator = "/";
                            break;

                        case EditingType.Period:
                            separator = ".";
                            break;

                        case EditingType.Space:
                            separator = " ";
                            break;

                        case EditingType.Empty:
                            separator = "";
                            break;

                        default:
                            separator = "/";
                            break;
                    }

                    // 区切り文字の前後にスペースを入れる場合
                    if (isBlank)
                    {
                        separator = " " + separator + " ";
                    }

                    /* 年は格納しなくても実行可能。格納するのであれば以下処理で格納 */
                    if ((formatPartFlags & FormatPartFlags.Year) != 0)
                    {
                        sb.Append(value.ToString(yearDigitString, ci));

                        // 年以外を格納するのであれば、年の後にセパレータをつける
                        if ((formatPartFlags ^ FormatPartFlags.Year) != 0)
                        {
                            sb.Append(separator);
                        }
                    }

                    /* 月は格納しなくても実行可能。格納するのであれば以下処理で格納 */
                    if ((formatPartFlags & FormatPartFlags.Month) != 0)
                    {
                        sb.AppendFormat(formatString, value.Month);

                        // 日を格納するのであれば、月の後にセパレータをつける
                        if ((formatPartFlags & FormatPartFlags.Day) != 0)
                        {
                            sb.Append(separator);
                        }
                    }

                    /* 日は格納しなくても実行可能。格納するのであれば以下処理で格納 */
                    if ((formatPartFlags & FormatPartFlags.Day) != 0)
                    {
                        sb.AppendFormat(formatString, value.Day);
                    }
                }

                /* 元号を指定する場合は以下作業を実行 */
                if (eraFormat != JapaneseEraFormat.None &&                      // 元号指定で "なし" ではない場合
                    (formatPartFlags & FormatPartFlags.Year) != 0)
                {
                    // 文字を先頭から数えて2文字抜き出してタイトルに変換
                    string title = sb.ToString(0, 2);
                    // titleが一致するEra文字列のindexを取得
                    int j = -1;
                    // The first two characters are the era name only because the era specifier
                    // leads the text whenever eraFormat is not None and Year is requested. The
                    // loop finds that name's column in row 0 of japaneseEraNames. A name not in
                    // row 0 leaves j at -1 and the text unchanged.
                    for (int i = 0, length = japaneseEraNames.GetLength(1); i < length; i++)
                    {
                        if (title == japaneseEraNames[0, i])
                        {
                            j = i;
                            break;
                        }
                    }
                    // 指定したindexの文字列を置き換える
                    if (j >= 0)
                    {
                        // The row (int)eraFormat picks the replacement style, and
                        // StringBuilder.Replace swaps every occurrence of the kanji era name. For
                        // example, row 2 turns "令和06年06月05日" into "R06年06月05日", and row 3 removes
                        // the name.
                        sb.Replace(japaneseEraNames[0, j], japaneseEraNames[(int)eraFormat, j]);
                    }
                }

                // 編集結果の文字列を返す
                return sb.ToString();
            }
            finally
            {
                sb = null;
            }
        }
        #endregion
        #endregion

        #region 2 つの日時の差分を求める値を求めるメソッド
        /// <summary>
        /// 2つ日付間の時間を差分した値を算出する処理。
        /// </summary>
        /// <param name="interval">差分を求める単位。</param>
        /// <param name="date1">2 つの日付間の時間間隔。</param>
        /// <param name="date2">2 つの日付間の時間間隔。</param>
        /// <returns>
        /// <paramref name="date1"/>（最初）と <paramref name="date2"/>（最後）の間の差分を返します</returns>
        public static long DateDiff(DateInterval interval, DateTime date1, DateTime date2)
        {
            // 日付間の差分（TimeSpan構造体）を計算
            TimeSpan t = date2 - date1;

            // date1 is the start and date2 the end, so results are zero or negative when date2 is
            // earlier.
            TimeSpan tSpan = t;

            // DateInterval列挙体を元に、差分の処理を実施
            switch (interval)
            {
                case DateInterval.Year:
                    // Year and Month compare calendar fields only and ignore the TimeSpan. From
                    // 2023-12-31 to 2024-01-01 is 1 year and, by (1 - 12) + 12 * 1, 1 month, even
                    // though the dates are one day apart.
                    return date2.Year - date1.Year;

                case DateInterval.Month:
                    return (date2.Month - date1.Month) + (12 * (date2.Year - date1.Year));

                case DateInterval.Day:
                    // The time-based units take the TimeSpan totals, pass them through
                    // Fraction.Fix and convert the result to long.
                    return Convert.ToInt64(Fraction.Fix(tSpan.TotalDays));

                //週ごとの間隔を求める場合は日でDiffを割る
                case DateInterval.Weekday:
                    // The whole-day count is divided by 7 with long division, which truncates
                    // toward zero: 20 days gives 2 and -20 gives -2.
                    return Convert.ToInt64(Fraction.Fix(tSpan.TotalDays)) / 7;

                case DateInterval.Hour:
                    return Convert.ToInt64(Fraction.Fix(tSpan.TotalHours));

                case DateInterval.Minute:
                    return Convert.ToInt64(Fraction.Fix(tSpan.TotalMinutes));

                // Any other interval value, including ones not named above, is measured in
                // seconds.
                default:

                // DateIntervalが上記のいずれでもない場合は秒
                    return Convert.ToInt64(Fraction.Fix(tSpan.TotalSeconds));
            }
        }
        #endregion
    }
}
