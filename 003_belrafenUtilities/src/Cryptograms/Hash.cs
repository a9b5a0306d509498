/*
 * Hashes binary data given as Base64 text and returns the digest as Base64. Compute decodes the
 * input, gets a HashAlgorithm from GetHashService, hashes the bytes and encodes the result; the
 * one-argument overload uses MD5. GetHashService builds a type name from the enum member and
 * creates that type by reflection from mscorlib.
 */
namespace belrafen.Utilities.Cryptograms
{
    using System.Reflection;
    using System.Security.Cryptography;

    public static class Hash
    {
        /// <summary>
        /// ハッシュ値を計算し取得する
        /// </summary>
        /// <param name="algorithmTypem">ハッシュアルゴリズムの種別</param>
        /// <param name="source">ハッシュ化するデータ（Base64形式）</param>
        /// <returns>ハッシュ値</returns>
        public static string Compute(HashAlgorithmType algorithmTypem, string source)
        {
            string hashStr = null;
            
            // A null source gives null instead of an exception; text that is not valid Base64
            // makes FromBase64String throw.
            if(source == null)
            {
                return null;
            }

            using (HashAlgorithm hash = GetHashService(algorithmTypem))
            {
                byte[] hashData = hash.ComputeHash(System.Convert.FromBase64String(source));
                // An MD5 digest is 16 bytes, which Base64 writes as 24 characters.
                hashStr = System.Convert.ToBase64String(hashData);
            }

            return hashStr;
        }

        /// <summary>
        /// ハッシュ値を計算し取得する（アルゴリズムにはMD5を使用）
        /// </summary>
        /// <param name="source">ハッシュ化するデータ（Base64形式）</param>
        /// <returns>ハッシュ値</returns>
        public static string Compute(string source)
        {
            return Compute(HashAlgorithmType.MD5, source);
        }

        /// <summary>
        /// Hashアルゴリズムの種別からCryptoOpjectを生成して返す
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static HashAlgorithm GetHashService(HashAlgorithmType type)
        {
            Assembly ass = Assembly.Load("mscorlib");

            // MD5 becomes System.Security.Cryptography.MD5CryptoServiceProvider, so each enum
            // member has to match a type name of that form.
            string typeName = string.Format("System.Security.Cryptography.{0}CryptoServiceProvider", type.ToString());

            // CreateInstance returns null when mscorlib holds no type of that name.
            HashAlgorithm algorithm = (HashAlgorithm)ass.CreateInstance(typeName);

            return algorithm;
        }
    }
}
