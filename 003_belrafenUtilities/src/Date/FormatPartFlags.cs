using System;

namespace belrafen.Utilities.Date
{
    /// <summary>
    /// ビット単位で DateTimeFormat タグの組み合わせを定義する列挙値。
    /// </summary>
    [Flags]
    public enum FormatPartFlags
    {
        /// <summary>
        /// なし。
        /// </summary>
        None = 0,

        /// <summary>
        /// 年。
        /// </summary>
        Year = 4,

        /// <summary>
        /// 月。
        /// </summary>
        Month = 2,

        /// <summary>
        /// 日。
        /// </summary>
        Day = 1,

        /// <summary>
        /// 年と月。
        /// </summary>
        YearMonth = Year | Month,

        /// <summary>
        /// 月と日。
        /// </summary>
        MonthDay = Month | Day,

        /// <summary>
        /// 年と月と日。
        /// </summary>
        YearMonthDay = Year | Month | Day,
    }
}
