/*
 * Provides AES string encryption and MD5 hashing for the registration check. KeyValue holds two
 * 16-byte halves, and the constructor copies the half chosen by EncryptionKeyEnum into key; the
 * parameterless constructor picks KeyA. Encryption and decryption both use ECB with PKCS7 padding
 * over UTF-16 text and pass ciphertext as Base64. Register uses a KeyB instance for the key field
 * and a KeyA instance for the date fields.
 */
using System;
using System.Security.Cryptography;

namespace VELROLIO.Utils
{    
    //根据密钥索引，可以在键值对里面取得密钥值    
    public enum EncryptionKeyEnum
    {
        KeyA = 0,
        KeyB = 1
    };
    public class EncryptionHelper
    {
        private readonly byte[] KeyValue = new byte[]
        {
            0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00
        };

        private byte[] key;

        public EncryptionHelper(EncryptionKeyEnum option)
        {
            // The slice length is half the table, and the enum value picks the slice: KeyA starts
            // at offset 0 and KeyB at offset 16 of the 32-byte table.
            this.key = new byte[(int)(this.KeyValue.Length / 2)];
            Array.Copy(this.KeyValue, (int)option * (int)(this.KeyValue.Length / 2), this.key, 0, (int)(this.KeyValue.Length / 2));
        }

        public EncryptionHelper() : this(EncryptionKeyEnum.KeyA) { }

        public string EncryptString(string str)
        {
            AesCryptoServiceProvider encAes = new AesCryptoServiceProvider();
            encAes.Mode = CipherMode.ECB;
            encAes.Padding = PaddingMode.PKCS7;
            encAes.Key = this.key;
            encAes.KeySize = 256;
            ICryptoTransform encAesTransform = encAes.CreateEncryptor();
            // Encoding.Unicode is UTF-16LE, so each character gives two bytes before padding;
            // DecryptString and GetMD5String use the same encoding.
            byte[] plainBytes = System.Text.Encoding.Unicode.GetBytes(str);
            byte[] encBytes = encAesTransform.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
            return Convert.ToBase64String(encBytes);
        }

        public string DecryptString(string str)
        {
            string result = "";
            try
            {
                AesCryptoServiceProvider decAes = new AesCryptoServiceProvider();
                decAes.Mode = CipherMode.ECB;
                decAes.Padding = PaddingMode.PKCS7;
                decAes.Key = this.key;
                decAes.KeySize = 256;
                ICryptoTransform decAesTransform = decAes.CreateDecryptor();
                byte[] encBytes = Convert.FromBase64String(str);
                byte[] plainBytes = decAesTransform.TransformFinalBlock(encBytes, 0, encBytes.Length);
                result = System.Text.Encoding.Unicode.GetString(plainBytes);
            }
            catch { }
            return result;
        }

        public string GetMD5String(string text)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] result = md5.ComputeHash(new System.Text.UnicodeEncoding().GetBytes(text));
            // The 16-byte digest becomes a 24-character Base64 string, which Register compares
            // with the decrypted key.
            return Convert.ToBase64String(result);
        }
    }
    
}
