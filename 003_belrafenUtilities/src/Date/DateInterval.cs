namespace belrafen.Utilities.Date
{
	/// <summary>
	/// 日付を加算するインターバル (日付の単位) を定義する値。
	/// </summary>
    public enum DateInterval
    {
        /// <summary>
        /// 年。
        /// </summary>
        Year,

        /// <summary>
        /// 四半期 (3 か月)。
        /// </summary>
        Quarter,

        /// <summary>
        /// 月。
        /// </summary>
        Month,

        /// <summary>
        /// 年間通算日。
        /// </summary>
        DayOfYear,

        /// <summary>
        /// 日。
        /// </summary>
        Day,

        /// <summary>
        /// 年間通算週。
        /// </summary>
        WeekOfYear,

        /// <summary>
        /// 曜日。
        /// </summary>
        Weekday,

        /// <summary>
        /// 時。
        /// </summary>
        Hour,

        /// <summary>
        /// 分。
        /// </summary>
        Minute,

        /// <summary>
        /// 秒。
        /// </summary>
        Second,
    }
}
