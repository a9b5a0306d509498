namespace belrafen.Utilities.Date
{
	/// <summary>
	/// 元号形式を定義する列挙値。
	/// </summary>
    public enum JapaneseEraFormat
    {
        /// <summary>
        /// 元号名を使用します。
        /// </summary>
        Name,

        /// <summary>
        /// 元号名短縮表記を使用します。
        /// </summary>
        ShortName,

        /// <summary>
        /// 元号略称を使用します (「M/T/S/H」の大文字一文字)。
        /// </summary>
        Initial,

        /// <summary>
        /// 元号表記を使用しません。
        /// </summary>
        None,
    }
}
