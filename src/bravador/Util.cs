/*
 * Supplies the fault codes that the processing classes raise through their events, console debug
 * output, string encryption and hex formatting of byte arrays. EncryptString and DecryptString
 * form a pair that shares one static key. The cipher text carries its own IV, so no state is kept
 * between calls, and text encrypted in one run can be decrypted in another.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace bravador
{
    /// <summary>
    /// Messages raised through the fault events, debug output, and the encryption of the pool file
    /// and the transaction log.
    /// </summary>
    public class Util
    {
        /// <summary>
        /// These are the values the processing classes pass to their event handlers; for example,
        /// the tests expect BANK_DISCONNECTED when the bank peer closes its socket.
        /// </summary>
        public enum GeneralMessage
        {
            SERIAL_PORT_NOT_FOUND,
            SERIAL_PORT_CONNECT_ERROR,
            SERIAL_PORT_WRITE_ERROR,
            SERIAL_PORT_NOT_INITIALIZED,
            SERIAL_PORT_READ_ERROR,
            BANK_CONNECT_TIMEOUT,
            BANK_CONNECT_ERROR,
            BANK_WRITE_ERROR,
            BANK_NOT_INITIALIZED,
            BANK_DISCONNECTED,
            WIFI_TERMINAL_CONNECT_TIMEOUT,
            WIFI_TERMINAL_CONNECT_ERROR,
            WIFI_TERMINAL_WRITE_ERROR,
            WIFI_TERMINAL_NOT_INITIALIZED,
            WIFI_TERMINAL_DISCONNECTED,
            CONFIG_GENERAL_ERROR
        }

        /// <summary>
        /// The key is the 32-byte SHA-256 digest of a fixed string, so Aes runs with a 256-bit key,
        /// and every run derives the same key.
        /// </summary>
        private static readonly byte[] key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("norlemex.bravador"));

        public static void WriteDebug(string message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// AES with a new IV each call; the IV is put in front of the cipher text and the whole is
        /// returned as one line of Base64.
        /// </summary>
        public static string EncryptString(string plainText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    // The IV goes into the memory stream before the CryptoStream wraps it, so the
                    // first 16 bytes of the result hold the IV in clear.
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                        cs.Write(plainBytes, 0, plainBytes.Length);
                    }
                    // This runs after the CryptoStream is disposed, which writes the final padded
                    // block; ToArray still returns the bytes even though that disposal closes the
                    // memory stream.
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        public static string DecryptString(string cipherText)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                // BlockSize is 128 bits, so the IV is the first 16 bytes; input that decodes to
                // fewer bytes makes Array.Copy throw.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(cipherBytes, iv, iv.Length);
                aes.IV = iv;
                // The stream covers only the bytes after the IV, so the decryptor sees just the
                // cipher text.
                using (MemoryStream ms = new MemoryStream(cipherBytes, iv.Length, cipherBytes.Length - iv.Length))
                using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (StreamReader sr = new StreamReader(cs, Encoding.UTF8))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        public static string Bytes_To_HexString(byte[] bytes, bool withSpace)
        {
            // BitConverter gives "02-00-41"; with withSpace this becomes "02 00 41", and without
            // it "020041".
            return BitConverter.ToString(bytes).Replace("-", withSpace ? " " : string.Empty);
        }
    }
}
