namespace belrafen.Utilities.Cryptograms
{
	/// <summary>
	/// 暗号化へのアクセスを行う共通暗号サービスを実装する暗号化アルゴリズムを表すクラスの種類を指定します。
	/// </summary>
	public enum SymmetricAlgorithmType
	{
		/// <summary>
		/// 許容できるサイズのみをサポートする米国連邦標準局のセキュリティ アルゴリズム (56 ビット DES が推奨ではなくなったため)。
		/// </summary>
		DES,

		/// <summary>
		/// Telecommunications Industry Association で推奨する提案アルゴリズム。許容できるサイズのみをサポートし、互換性のために保持します。
		/// </summary>
		RC2,

		/// <summary>
		/// NIST AES 提案アルゴリズム。
		/// </summary>
		Rijndael,

		/// <summary>
		/// DES を 3 回適用する Triple DES アルゴリズム。
		/// </summary>
		TripleDES
	}
}
