using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SeldaTra
{
    /// <summary>
    /// The older settings encryption: TripleDES with the fixed key and IV of Helper, text as Base64.
    /// </summary>
    public class Crypto
    {
        public static string TripleDESDecrypt(string pstrCipherText, byte[] key, byte[] iv)
        {
            if (string.IsNullOrEmpty(pstrCipherText))
                return string.Empty;
            using (TripleDES des = TripleDES.Create())
            using (ICryptoTransform decryptor = des.CreateDecryptor(key, iv))
            {
                byte[] cipher = Convert.FromBase64String(pstrCipherText);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        public static string TripleDESEncrypt(string pstrPlainText, byte[] key, byte[] iv)
        {
            using (TripleDES des = TripleDES.Create())
            using (ICryptoTransform encryptor = des.CreateEncryptor(key, iv))
            {
                byte[] plain = Encoding.UTF8.GetBytes(pstrPlainText ?? string.Empty);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }
    }

    /// <summary>
    /// AES-256 in CBC mode; the random IV is stored in front of the cipher text, all as Base64.
    /// </summary>
    public class AESCrypto
    {
        public static string Encrypt(string pstrPlainText, byte[] key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(pstrPlainText ?? string.Empty);
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                using (MemoryStream stream = new MemoryStream())
                {
                    stream.Write(aes.IV, 0, aes.IV.Length);
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    stream.Write(cipher, 0, cipher.Length);
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
        }

        public static string Decrypt(string pstrCipherText, byte[] key)
        {
            if (string.IsNullOrEmpty(pstrCipherText))
                return string.Empty;
            byte[] data = Convert.FromBase64String(pstrCipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
                }
            }
        }
    }
}
