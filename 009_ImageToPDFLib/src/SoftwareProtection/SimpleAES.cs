/*
 * Turns a UTF-8 string into AES ciphertext written as Base64, and back again. Both directions use
 * the same fixed key and initialization vector, so text encrypted by one instance decrypts in any
 * other. Aes.Create defaults to CBC mode with PKCS7 padding.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SoftwareProtection.Crypt
{
    /// <summary>Encrypts short texts (such as a trial's start) with AES for storing in the user settings, as Base64.</summary>
    public class SimpleAES
    {
        /// <summary>
        /// A 32-byte key, so AES-256 is used. Changing it means values stored with the old key no
        /// longer decrypt to their text.
        /// </summary>
        private static readonly byte[] Key =
        {
            0x34, 0xE1, 0x44, 0xA0, 0x10, 0xB4, 0x2A, 0x6A, 0xBB, 0x6A, 0xB7, 0x4B, 0xEC, 0x27, 0x17, 0xAC,
            0x28, 0xE9, 0x25, 0xCF, 0x65, 0x90, 0x26, 0xEC, 0xFF, 0x5B, 0x0F, 0x9E, 0x0A, 0x18, 0xE6, 0x1A
        };

        /// <summary>
        /// 16 bytes, the AES block size, which the initialization vector must match.
        /// </summary>
        private static readonly byte[] Vector = { 0x6B, 0x12, 0xD8, 0x3F, 0xA4, 0x57, 0x0E, 0xC9, 0x81, 0x2C, 0xF5, 0x60, 0x9D, 0x33, 0xB6, 0x47 };

        public string EncryptToString(string text)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(Key, Vector))
            {
                // A null text throws here and is not caught. An empty text still yields one padded
                // 16-byte block, which is 24 Base64 characters.
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        /// <summary>The text back; null for text that EncryptToString did not make.</summary>
        public string DecryptString(string encrypted)
        {
            // Null or malformed Base64, a length that is not a whole number of blocks, or bad
            // padding all throw and end here as null.
            try
            {
                using (Aes aes = Aes.Create())
                using (ICryptoTransform decryptor = aes.CreateDecryptor(Key, Vector))
                {
                    byte[] cipher = Convert.FromBase64String(encrypted);
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
