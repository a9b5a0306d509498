namespace belrafen.Utilities.Date
{
    /// <summary>
    /// 西暦の年の桁数を指定する列挙体。
    /// </summary>
    public enum ChristianEraYearDigit
    {
        /// <summary>
        /// 西暦下二桁表記。例：1999年 12月 31日の場合：99/12/31
        /// </summary>
        Two = 2,

        /// <summary>
        /// 西暦四桁表記。例：1999年 12月 31日の場合：1999/12/31
        /// </summary>
        Four = 4,
    }
}
