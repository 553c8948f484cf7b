/*
 * Encrypt and Decrypt share one byte layout: salt (16), IV (16), AES ciphertext, then a 32-byte
 * HMAC over everything before it. DeriveKeys turns the passphrase and that salt into both keys, so
 * a value decrypts only under the passphrase that made it, and Decrypt checks the tag before it
 * decrypts anything.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DR
{
    // Encrypts the settings cookies' values: AES-256-CBC with an HMAC-SHA256 tag, keys derived from the passphrase
    // (PBKDF2, random salt); the output is URL-safe base64, so it can stand in a cookie value.
    public static class StringCipher
    {
        public static string Encrypt(string text, string passphrase)
        {
            // A fresh salt and IV on each call mean the same text and passphrase give different
            // output every time.
            byte[] salt = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(salt);
            byte[] encKey, macKey;
            DeriveKeys(passphrase, salt, out encKey, out macKey);
            using (Aes aes = Aes.Create())
            {
                aes.Key = encKey;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(text);
                byte[] cipher;
                using (ICryptoTransform enc = aes.CreateEncryptor()) cipher = enc.TransformFinalBlock(plain, 0, plain.Length);
                byte[] body = salt.Concat(aes.IV).Concat(cipher).ToArray();
                // Padding '=' is trimmed and '+' and '/' become '-' and '_', which Decrypt
                // reverses.
                using (HMACSHA256 hmac = new HMACSHA256(macKey))
                    return Convert.ToBase64String(body.Concat(hmac.ComputeHash(body)).ToArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
        }

        public static string Decrypt(string cipherText, string passphrase)
        {
            string b64 = cipherText.Replace('-', '+').Replace('_', '/');
            // This restores the trimmed padding: a length of 86 gives (4 - 2) % 4 = 2 '=' signs,
            // and a length of 88 gives none.
            byte[] all = Convert.FromBase64String(b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '='));
            // Eighty bytes is the least a real value can have: salt, IV, one AES block and the
            // tag.
            if (all.Length < 16 + 16 + 16 + 32) throw new CryptographicException("The value is too short.");
            byte[] body = all.Take(all.Length - 32).ToArray();
            byte[] encKey, macKey;
            DeriveKeys(passphrase, body.Take(16).ToArray(), out encKey, out macKey);
            // A wrong passphrase or an altered value fails here and throws, before any decryption.
            using (HMACSHA256 hmac = new HMACSHA256(macKey))
                if (!hmac.ComputeHash(body).SequenceEqual(all.Skip(body.Length)))
                    throw new CryptographicException("The value was not encrypted with this passphrase.");
            using (Aes aes = Aes.Create())
            {
                aes.Key = encKey;
                aes.IV = body.Skip(16).Take(16).ToArray();
                // The ciphertext starts at byte 32 of body, after the salt and IV.
                using (ICryptoTransform dec = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(dec.TransformFinalBlock(body, 32, body.Length - 32));
            }
        }

        private static void DeriveKeys(string passphrase, byte[] salt, out byte[] encKey, out byte[] macKey)
        {
            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(passphrase, salt, 1000))
            {
                // Two GetBytes calls read on through one PBKDF2 stream, so the two keys differ;
                // both methods must ask for them in this order.
                encKey = kdf.GetBytes(32);
                macKey = kdf.GetBytes(32);
            }
        }
    }
}
