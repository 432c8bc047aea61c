/*
 * Turns a password string into a Base64 token and back. EncodePassword DES-encrypts the UTF-16
 * bytes with the class's fixed key and iv, then appends one flag byte that records whether
 * encryption succeeded. DecodePassword reads that flag to decide whether to decrypt the bytes or
 * just decode them.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Devart.Common
{
    public static class PasswordEncodeHelper
    {
        private static byte[] key = new byte[] { 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB, 0xCD, 0xEF };
        private static byte[] iv = new byte[] { 0x10, 0x32, 0x54, 0x76, 0x98, 0xBA, 0xDC, 0xFE };

        public static string EncodePassword(string password)
        {
            if (password == null)
                password = string.Empty;

            byte[] bytes = Encoding.Unicode.GetBytes(password);
            byte[] output = null;
            bool encrypted = false;
            try
            {
                DES TripleDESalg = new DESCryptoServiceProvider();
                ICryptoTransform Encryptor = TripleDESalg.CreateEncryptor(key, iv);
                output = Encryptor.TransformFinalBlock(bytes, 0, bytes.Length);
                encrypted = true;
            }
            catch (CryptographicException)
            {
                // On a CryptographicException the plain UTF-16 bytes are stored instead, and they
                // are marked with flag 0.
                output = bytes;
            }
            // Grows the array by one byte for the flag; for example "ab" gives 4 UTF-16 bytes, so
            // the unencrypted case ends with 5 bytes, the last being 0.
            Array.Resize(ref output, output.Length + 1);
            output[output.Length - 1] = encrypted ? (byte)1 : (byte)0;
            return Convert.ToBase64String(output); 
        }

        public static string DecodePassword(string encodedPassword)
        {
            if (string.IsNullOrEmpty(encodedPassword))
                return string.Empty;

            // Invalid Base64 throws here, outside the try, so the exception reaches the caller
            // instead of becoming an empty string.
            byte[] bytes = Convert.FromBase64String(encodedPassword);
            string result;
            try
            {
                // A nonzero last byte means the rest is ciphertext; the flag byte itself is left
                // out of both decryption and decoding.
                if (bytes[bytes.Length - 1] != 0)
                {
                    byte[] output;
                    DES TripleDESalg = new DESCryptoServiceProvider();
                    ICryptoTransform Decryptor = TripleDESalg.CreateDecryptor(key, iv);
                    output = Decryptor.TransformFinalBlock(bytes, 0, bytes.Length - 1);
                    result = Encoding.Unicode.GetString(output, 0, output.Length);
                }
                else
                    result = Encoding.Unicode.GetString(bytes, 0, bytes.Length - 1);
            }
            catch
            {
                // Any decryption or decoding failure yields an empty string.
                result = string.Empty;
            }
            return result;
        }
    }
}
