namespace belrafen.Utilities.Number
{
    /// <summary>
    /// 端数処理が行われる方向性を指定します。
    /// </summary>
	public enum FractionType
    {
		/// <summary>
		/// 切り捨て (図 1. 切り捨ての例)
		/// </summary>
		RoundDown = 0,

        /// <summary>
        /// 四捨五入 (図 2. 四捨五入の例)
        /// </summary>
        Round4Down5Up = 5,

		/// <summary>
		/// 五捨六入 (図 3. 五捨六入の例)
		/// </summary>
		Round5Down6Up = 4,

		/// <summary>
		/// 切り上げ (図 4. 切り上げの例)
		/// </summary>
		RoundUp = 9,

		/// <summary>
		/// 偶数丸め
		/// </summary>
		RoundBankers = -1,
    }
}
