/*
 * Encrypts and decrypts strings with AES in ECB mode under a key derived from a number, and builds
 * a short MD5-based fingerprint. Plaintext is UTF-8 and ciphertext travels as Base64, so
 * EncryptString and DecryptString round-trip only when given the same e.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Security
{
    internal class CipherHelper
    {
        private static byte[] BuildKey(string seed)
        {
            // The fixed text has 24 characters; the decimal digits of seed overwrite as many
            // characters from index 7, keeping 24 bytes, an AES-192 key. For seed 42, positions 7
            // and 8 change; a seed over 17 characters makes Remove throw.
            string keyText = "haxld4tgCqaG9rzcMOSMGQ==".Remove(7, seed.Length).Insert(7, seed);
            return Encoding.UTF8.GetBytes(keyText);
        }

        internal static string EncryptString(string text, long e)
        {
            using (AesCryptoServiceProvider csp = new AesCryptoServiceProvider())
            {
                csp.Key = BuildKey(e.ToString());
                // ECB takes no IV, so the key alone is enough to decrypt.
                csp.Mode = CipherMode.ECB;
                csp.Padding = PaddingMode.PKCS7;

                using (ICryptoTransform transform = csp.CreateEncryptor())
                {
                    byte[] input = Encoding.UTF8.GetBytes(text);
                    byte[] bytes = transform.TransformFinalBlock(input, 0, input.Length);

                    csp.Clear();
                    csp.Dispose();
                    return Convert.ToBase64String(bytes, 0, bytes.Length);
                }
            }
        }

        internal static string DecryptString(string text, long e)
        {
            using (AesCryptoServiceProvider csp = new AesCryptoServiceProvider())
            {
                csp.Key = BuildKey(e.ToString());
                csp.Mode = CipherMode.ECB;
                csp.Padding = PaddingMode.PKCS7;

                using (ICryptoTransform transform = csp.CreateDecryptor())
                {
                    byte[] input = Convert.FromBase64String(text);
                    byte[] bytes = transform.TransformFinalBlock(input, 0, input.Length);
                    csp.Clear();
                    return Encoding.UTF8.GetString(bytes);
                }
            }
        }

        internal static string ComputeShortHash(string text)
        {
            System.Security.Cryptography.MD5CryptoServiceProvider MD5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            // MD5 over the text in the system default ANSI encoding; bytes 4 to 11 of the digest
            // become 16 uppercase hex characters once the dashes are removed.
            return BitConverter.ToString(MD5.ComputeHash(System.Text.Encoding.Default.GetBytes(text)), 4, 8).Replace("-", "");
        }
    }
}
