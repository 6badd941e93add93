/*
 * Encrypt draws 16 random salt bytes and derives the AES key and IV from the pass phrase and that
 * salt. It returns Base64 of the salt followed by the ciphertext. Decrypt splits that layout and
 * repeats the derivation, so both sides need the same pass phrase.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace JaldaRel.Data.Classes
{
    /// <summary>
    /// AES encryption with a key derived from a pass phrase; the random salt leads the Base64 text.
    /// </summary>
    public static class PasswordEncryption
    {
        private const int SaltLength = 16;

        public static string Encrypt(string text, string key)
        {
            var salt = new byte[SaltLength];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }

            using (var aes = CreateAes(key, salt))
            using (var output = new MemoryStream())
            {
                // The salt goes first and unencrypted, so Decrypt can read it back from the first
                // 16 bytes.
                output.Write(salt, 0, salt.Length);
                using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    var bytes = Encoding.UTF8.GetBytes(text);
                    crypto.Write(bytes, 0, bytes.Length);
                }
                // The CryptoStream is already disposed here, which writes the final padded block;
                // ToArray still works on the closed MemoryStream.
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public static string Decrypt(string encryptedText, string key)
        {
            var data = Convert.FromBase64String(encryptedText);
            var salt = new byte[SaltLength];
            // Input shorter than 16 bytes makes this copy throw.
            Array.Copy(data, salt, SaltLength);

            using (var aes = CreateAes(key, salt))
            using (var decryptor = aes.CreateDecryptor())
            {
                var bytes = decryptor.TransformFinalBlock(data, SaltLength, data.Length - SaltLength);
                return Encoding.UTF8.GetString(bytes);
            }
        }

        private static Aes CreateAes(string key, byte[] salt)
        {
            // The key takes the first 32 derived bytes and the IV the next 16, so a given pass
            // phrase and salt always yield the same pair.
            var derived = new Rfc2898DeriveBytes(key, salt, 1000);
            var aes = Aes.Create();
            aes.Key = derived.GetBytes(32);
            aes.IV = derived.GetBytes(16);
            return aes;
        }
    }
}
