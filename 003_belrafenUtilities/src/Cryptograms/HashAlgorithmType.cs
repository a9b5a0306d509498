namespace belrafen.Utilities.Cryptograms {
	/// <summary>
	/// ハッシュ アルゴリズムの種類を指定します。
	/// </summary>
	public enum HashAlgorithmType {
		/// <summary>
		/// MD5 (Message Digest Algorithm 5) アルゴリズム。
		/// </summary>
		/// <remarks>
		/// 128 ビットのハッシュ値を作成します。
		/// </remarks>
		MD5,

		/// <summary>
		/// SHA-1 (Secure Hash Algorithm 1) アルゴリズム。SHA-1 の SHA は「Secure Hash Algorithm」の略です。
		/// </summary>
		/// <remarks>
		/// Message-Digest (MD)、ハッシュ関数の一種。SHAの名を持つが、NSAがデザインしたダイジェストアルゴリズムである。
		/// SHAには、SHA-0(=SHA)、SHA-1、SHA-2系(SHA-224、SHA-256、SHA-384、SHA-512等)、SHA-3がある。
		/// 2008年の時点でSHA-1がもっとも頻繁に利用される。ネットワークセキュリティにおいて、しばしば、
		/// 送信されたメッセージがターゲットとまったく同じだということを確認するのに使われる。
		/// </remarks>
		SHA1,
	}
}
