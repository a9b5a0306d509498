/*
 * Encrypts text to Base64 and decrypts it back with a symmetric algorithm chosen by
 * SymmetricAlgorithmType. Both directions turn the key string into UTF-8 bytes and fit them with
 * ArrayValue.ResizeByteArray to the algorithm's key length and, from the same bytes, to its IV
 * length, so the same key and algorithm always rebuild the same key and IV. Overloads without a
 * key use the manifest module's file name, read once in the static constructor, and the shortest
 * overloads also fix the algorithm to DES. GetCryptService creates the algorithm object by type
 * name through reflection.
 */
namespace belrafen.Utilities.Cryptograms
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Text;

    public static class SymmetricCrypt
    {
        /// <summary>
        /// デフォルトのキー（モジュール名）
        /// </summary>
        static readonly string defaultKey = null;

        /// <summary>
        /// 初期処理
        /// </summary>
        static SymmetricCrypt()
        {
            Assembly ass = Assembly.GetExecutingAssembly();
            // The default key follows the module's file name, so if that file is renamed, text
            // encrypted with the defaults no longer decrypts with them.
            defaultKey = ass.ManifestModule.Name;
        }

        /// <summary>
        /// 共通鍵暗号方式のアルゴリズムを使用して平分を暗号化する
        /// </summary>
        /// <param name="algorithmType">暗号化アルゴリズムの種類</param>
        /// <param name="plain">暗号化する平文</param>
        /// <param name="key">暗号化キーとして使用する文字列</param>
        /// <returns>暗号化された文字列（Base64形式）</returns>
        public static string Encrypt(SymmetricAlgorithmType algorithmType, string plain, string key)
        {
            #region ArgumentNullException

            if (plain == null)
            {
                throw new ArgumentNullException("plain", "palin パラメータが null (Nothing in Visual Basic) 参照です。");
            }

            if (key == null)
            {
                throw new ArgumentNullException("key", "key パラメータが null (Nothing in Visual Basic) 参照です。");
            }

            #endregion
            
            string enc = null;

            // The plaintext is encoded as UTF-8 here and decoded as UTF-8 in Decrypt, so the
            // string comes back as it went in.
            byte[] plainbytes = Encoding.UTF8.GetBytes(plain);
            byte[] keybytes = Encoding.UTF8.GetBytes(key);

            using (SymmetricAlgorithm crypt = GetCryptService(algorithmType))
            {
                // Key and IV both come from the same bytes: a 3-byte key abc becomes abcabcab for
                // DES's 8-byte key, and a 10-byte key folded to 8 bytes has its last two bytes
                // written over slots 0 and 1.
                crypt.Key = ArrayValue.ResizeByteArray(keybytes, crypt.Key.Length);
                crypt.IV = ArrayValue.ResizeByteArray(keybytes, crypt.IV.Length);

                using (MemoryStream ms = new MemoryStream())
                {
                    ICryptoTransform encryptor = crypt.CreateEncryptor();

                    using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        cs.Write(plainbytes, 0, plainbytes.Length);
                        // FlushFinalBlock writes the last padded block into ms before ToArray
                        // reads it; without it the final block would be missing from the output.
                        cs.FlushFinalBlock();

                        enc = Convert.ToBase64String(ms.ToArray());
                    }
                }
            }

            return enc;
        }

        /// <summary>
        /// 共通鍵暗号方式のアルゴリズムを使用して平分を暗号化する（キーにデフォルトキーを使用）
        /// </summary>
        /// <param name="algorithmType">暗号化アルゴリズムの種類</param>
        /// <param name="plain">暗号化する平文</param>
        /// <returns>暗号化された文字列（base64形式）</returns>
        public static string Encrypt(SymmetricAlgorithmType algorithmType, string plain)
        {
            return Encrypt(algorithmType, plain, defaultKey);
        }

        /// <summary>
        /// 共通鍵暗号方式のアルゴリズムを使用して平分を暗号化する（アルゴリズムにDES,キーにデフォルトキーを使用）
        /// </summary>
        /// <param name="plain">暗号化する平文</param>
        /// <returns>暗号化された文字列（base64形式）</returns>
        public static string Encrypt(string plain)
        {
            return Encrypt(SymmetricAlgorithmType.DES, plain, defaultKey);
        }

        /// <summary>
        /// 共通鍵暗号方式のアルゴリズムを使用して暗号を複合化する
        /// </summary>
        /// <param name="algorithmType">暗号化アルゴリズムの種類</param>
        /// <param name="cipher">複合化する暗号文（Base64形式）</param>
        /// <param name="key">暗号化キーとして使用する文字列</param>
        /// <returns>複合化された文字列</returns>
        public static string Decrypt(SymmetricAlgorithmType algorithmType, string cipher, string key)
        {
            #region ArgumentNullException

            if (cipher == null)
            {
                throw new ArgumentNullException("cipher", "cipher パラメータが null (Nothing in Visual Basic) 参照です。");
            }

            if (key == null)
            {
                throw new ArgumentNullException("key", "key パラメータが null (Nothing in Visual Basic) 参照です。");
            }

            #endregion

            string ret = null;

            // Invalid Base64 throws here, before any algorithm object is created.
            byte[] cipherbyte = Convert.FromBase64String(cipher);
            byte[] keybyte = Encoding.UTF8.GetBytes(key);

            using (SymmetricAlgorithm crypt = GetCryptService(algorithmType))
            {
                // Key and IV must be derived exactly as in Encrypt, or the decrypted text will not
                // match.
                crypt.Key = ArrayValue.ResizeByteArray(keybyte, crypt.Key.Length);
                crypt.IV = ArrayValue.ResizeByteArray(keybyte, crypt.IV.Length);

                using (MemoryStream ms = new MemoryStream(cipherbyte))
                {
                    ICryptoTransform decryptor = crypt.CreateDecryptor();

                    // The reader decrypts the whole stream and decodes it as UTF-8 in a single
                    // ReadToEnd.
                    using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                    using (StreamReader reader = new StreamReader(cs, Encoding.UTF8))
                    {
                        ret = reader.ReadToEnd();
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// 共通鍵暗号方式のアルゴリズムを使用して暗号を複合化する（キーにデフォルトキーを使用）
        /// </summary>
        /// <param name="algorithmType">暗号化アルゴリズムの種類</param>
        /// <param name="cipher">複合化する暗号文（Base64形式）</param>
        /// <returns>複合化された文字列</returns>
        public static string Decrypt(SymmetricAlgorithmType algorithmType, string cipher)
        {
            return Decrypt(algorithmType, cipher, defaultKey);
        }

        /// <summary>
        /// 共通鍵暗号方式のアルゴリズムを使用して暗号を複合化する（アルゴリズムにDES,キーにデフォルトキーを使用）
        /// </summary>
        /// <param name="cipher">複合化する暗号文（Base64形式）</param>
        /// <returns>複合化された文字列</returns>
        public static string Decrypt(string cipher)
        {
            return Decrypt(SymmetricAlgorithmType.DES, cipher, defaultKey);
        }

        /// <summary>
        /// アルゴリズムの種別からCryptoOpjectを生成して返す
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static SymmetricAlgorithm GetCryptService(SymmetricAlgorithmType type)
        {

            Assembly ass = Assembly.Load("mscorlib");

            string typeName = null;

            // Rijndael is the only member mapped to a Managed type; every other member is
            // formatted as DES is, giving System.Security.Cryptography.DESCryptoServiceProvider.
            if (type == SymmetricAlgorithmType.Rijndael)
            {
                // Rijndaelの場合は型名の末尾がManagedとなる
                typeName = "System.Security.Cryptography.RijndaelManaged";
            }
            else
            {
                typeName = string.Format("System.Security.Cryptography.{0}CryptoServiceProvider", type.ToString());
            }

            // CreateInstance returns null when mscorlib holds no type of that name; otherwise the
            // cast gives the caller the SymmetricAlgorithm base type.
            SymmetricAlgorithm algorithm = (SymmetricAlgorithm)ass.CreateInstance(typeName);

            return algorithm;
        }
    }
}
