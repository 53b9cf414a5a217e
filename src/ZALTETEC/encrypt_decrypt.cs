/*
 * Encrypts and decrypts UTF-8 text with AES, as Base64 strings, in ECB or CBC mode. Create sets up
 * every instance: it turns any key text into a 32-byte key by SHA-256 and uses PKCS7 padding. A
 * message can only be read with the same key text and the same mode it was written with. The CBC
 * pair carries its IV inside the Base64 payload.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ZALTETEC
{
    public static class encrypt_decrypt
    {
        // ECB is the message format the gateway reads on its plain paths (SendOTP, DirectDebit,
        // LeadStatus, ProposalInfo); its /enc/ paths take EncryptCBC below.
        public static string Encrypt(string text, string key)
        {
            using (Aes aes = Create(key, CipherMode.ECB))
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                // PKCS7 pads to whole 16-byte blocks: 5 bytes of text give 16 cipher bytes (24
                // Base64 characters), and 16 bytes give 32, because a full pad block is added.
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string Decrypt(string text, string key)
        {
            using (Aes aes = Create(key, CipherMode.ECB))
            {
                byte[] cipher = Convert.FromBase64String(text);
                // Invalid Base64 throws FormatException; a wrong key or altered data normally
                // fails the padding check with CryptographicException.
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        // The random IV goes before the cipher bytes.
        public static string EncryptCBC(string text, string key)
        {
            using (Aes aes = Create(key, CipherMode.CBC))
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                // Aes.Create generates a random IV for each instance, so the same text encrypts
                // differently on each call.
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                // Example: 5 bytes of text give a 16-byte IV plus 16 cipher bytes, 32 bytes in
                // all.
                byte[] data = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(data, 0);
                cipher.CopyTo(data, aes.IV.Length);
                return Convert.ToBase64String(data);
            }
        }

        public static string DecryptCBC(string text, string key)
        {
            using (Aes aes = Create(key, CipherMode.CBC))
            {
                byte[] data = Convert.FromBase64String(text);
                byte[] iv = new byte[aes.IV.Length];
                Array.Copy(data, iv, iv.Length);
                // The IV must be set before CreateDecryptor. Input shorter than one IV makes
                // Array.Copy throw.
                aes.IV = iv;
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
            }
        }

        // The AES key is the SHA-256 of the key text.
        private static Aes Create(string key, CipherMode mode)
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
            {
                // The hash is always 32 bytes, so this is AES-256 whatever the key text's length.
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            aes.Mode = mode;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }
    }
}
