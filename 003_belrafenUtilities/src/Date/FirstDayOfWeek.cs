using System.Globalization;


namespace belrafen.Utilities.Date
{
    /// <summary>
    /// 曜日を表す列挙型の値。
    /// </summary>
    public enum FirstDayOfWeek
    {
        /// <summary>
        /// System.Globalization.DateTimeFormatInfo.FirstDayOfWeek プロパティの設定によって決定します。
        /// </summary>
        System,

        /// <summary>
        /// 日曜日。
        /// </summary>
        Sunday,

        /// <summary>
        /// 月曜日。
        /// </summary>
        Monday,

        /// <summary>
        /// 火曜日。
        /// </summary>
        Tuesday,

        /// <summary>
        /// 水曜日。
        /// </summary>
        Wednesday,

        /// <summary>
        /// 木曜日。
        /// </summary>
        Thursday,

        /// <summary>
        /// 金曜日。
        /// </summary>
        Friday,

        /// <summary>
        /// 土曜日。
        /// </summary>
        Saturday,
    }
}
