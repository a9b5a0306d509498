namespace belrafen.Utilities.Cryptograms
{
	/// <summary>
	/// 使用できる証明書ストアへのアクセスを定義する定数。
	/// </summary>
	/// <remarks>
	/// <para>
	/// コンピュータにインストールされた証明書を格納および取得するときは、証明書ストアの名前を指定する必要があります。</para>
	/// </remarks>
    public enum Store : byte
    {
        /// <summary>
        /// ローカル コンピュータのストア。
        /// </summary>
        LocalMachine = 1,

        /// <summary>
        /// 既定のユーザー ストア。
        /// </summary>
        User,
    }
}
