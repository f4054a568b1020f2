/*
 * Creates RSA key pairs as XML strings and signs or verifies UTF-8 text with PKCS#1 v1.5
 * signatures over SHA-256, exchanging signatures as Base64. A signature made with the private key
 * verifies only with the matching public key and the same message.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace TORVAVIA
{
    /// <summary>
    /// .NET Framework 4.5 の System.Security.Cryptography 名前空間を使用した署名アルゴリズム
    /// 公開鍵暗号の公開鍵と秘密鍵で作成した署名を簡単に検証できる
    /// </summary>
    public static class SignatureUtil
    {
        /// <summary>
        /// 公開鍵と秘密鍵の組み合わせをうまいこと作る
        /// </summary>
        public static void CreateKeys(out string publicKey, out string privateKey)
        {
            using (var rsaCsp = new RSACryptoServiceProvider(2048))
            {
                // The public string leaves out the private parameters and the private string
                // includes them, so only the public one can be handed out.
                publicKey = rsaCsp.ToXmlString(false);
                privateKey = rsaCsp.ToXmlString(true);
            }
        }

        /// <summary>
        /// 与えられたメッセージと秘密鍵からデジタル署名を作成
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="privateKey">秘密鍵</param>
        public static string CreateDigitalSignature(string message, string privateKey)
        {
            // メッセージから SHA256 ハッシュ値を作成
            var data = Encoding.UTF8.GetBytes(message);
            var hash = new SHA256Managed().ComputeHash(data);

            // デジタル署名を作成
            var rsaCsp = new RSACryptoServiceProvider();
            rsaCsp.FromXmlString(privateKey);
            var rsaFormatter = new RSAPKCS1SignatureFormatter(rsaCsp);
            // Only the hash is passed in, so the algorithm name must match the hash that was
            // computed.
            rsaFormatter.SetHashAlgorithm("SHA256");
            var signature = rsaFormatter.CreateSignature(hash);

            // Base 64 で返して終わり
            return Convert.ToBase64String(signature);
        }

        /// <summary>
        /// デジタル署名の検証
        /// 要は渡された署名が公開鍵と秘密鍵の組み合わせから作られたものであるかどうか
        /// </summary>
        public static bool VerifyDigitalSignature(string message, string signature, string publicKey)
        {
            // メッセージから SHA256 ハッシュ値を作成
            var data = Encoding.UTF8.GetBytes(message);
            var hash = new SHA256Managed().ComputeHash(data);

            // 検証
            var rsaCsp = new RSACryptoServiceProvider();
            rsaCsp.FromXmlString(publicKey);
            var rsaDeformatter = new RSAPKCS1SignatureDeformatter(rsaCsp);
            rsaDeformatter.SetHashAlgorithm("SHA256");
            // Returns false for a changed message, a wrong key or an altered signature; a
            // signature that isn't valid Base64 throws FormatException instead.
            return rsaDeformatter.VerifySignature(hash, Convert.FromBase64String(signature));
        }
    }
}
