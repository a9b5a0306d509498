namespace belrafen.Utilities.Date
{
    /// <summary>
    /// 編集タイプを定義する列挙体です。
    /// </summary>
    public enum EditingType
    {
        /// <summary>
        /// 「/」を使用します。
        /// </summary>
        Slash,

        /// <summary>
        /// 「.」を使用します。
        /// </summary>
        Period,

        /// <summary>
        /// 「 」を使用します。
        /// </summary>
        Space,

        /// <summary>
        /// 何も使用しません。
        /// </summary>
        Empty,

        /// <summary>
        /// 漢字で「年」、「月」、「日」を使用します。
        /// </summary>
        Kanji,

    }
}
