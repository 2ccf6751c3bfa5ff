/*
 * Password-based string encryption. A key is derived from a passphrase and salt with
 * PasswordDeriveBytes. CBC-mode RijndaelManaged then encrypts UTF-8 text to Base64 and decrypts
 * Base64 back to text. The four-argument overloads fill in the hash, iterations and key size from
 * Default. Both sides must use the same passphrase, salt, IV string and settings for text to
 * round-trip.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using ValreTra.FarmManager.Core.Security.Cryptography;

namespace ValreTra.FarmManager.Infrastructure.Security.Cryptography
{
    public class Rijndael : IRijndael
    {
        public string Encrypt(string plainText, string passPhrase, string saltValue, string hashAlgorithm,
            int passwordIterations, string initVector, int keySize)
        {
            // Only the mode is set; block size and padding keep the RijndaelManaged defaults.
            var symmetricKey = new RijndaelManaged { Mode = CipherMode.CBC };

            var keyBytes = GenerateKey(passPhrase, saltValue, hashAlgorithm, passwordIterations, keySize);

            // The IV is the UTF-8 bytes of initVector, which must match the cipher's 16-byte block
            // size.
            var encryptor = symmetricKey.CreateEncryptor(keyBytes, Encoding.UTF8.GetBytes(initVector));

            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            using (var memoryStream = new MemoryStream())
            {
                using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                    // Flushing writes the final padded block, and ToArray is read before the
                    // streams are disposed.
                    cryptoStream.FlushFinalBlock();
                    return Convert.ToBase64String(memoryStream.ToArray());
                }
            }
        }

        public string Encrypt(string plainText, string passPhrase, string saltValue, string initVector)
        {
            return Encrypt(plainText, passPhrase, saltValue, Default.HashAlgorithm, Default.PasswordIterations, initVector, Default.KeySize);
        }

        public string Decrypt(string cipherText, string passPhrase, string saltValue, string initVector)
        {
            return Decrypt(cipherText, passPhrase, saltValue, Default.HashAlgorithm, Default.PasswordIterations, initVector, Default.KeySize);
        }

        byte[] GenerateKey(string passPhrase, string saltValue, string hashAlgorithm, 
            int passwordIterations, int keySize)
        {
            var saltValueBytes = Encoding.UTF8.GetBytes(saltValue);

            var password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations);

            // Key length in bytes: the default 256-bit size asks for 32 bytes.
            return password.GetBytes(keySize / 8);
        }

        public string Decrypt(string cipherText, string passPhrase, string saltValue, string hashAlgorithm, 
            int passwordIterations, string initVector, int keySize)
        {
            try
            {
                var symmetricKey = new RijndaelManaged { Mode = CipherMode.CBC };

                var keyBytes = GenerateKey(passPhrase, saltValue, hashAlgorithm, passwordIterations, keySize);

                var decryptor = symmetricKey.CreateDecryptor(keyBytes, Encoding.UTF8.GetBytes(initVector));

                // Invalid Base64 throws FormatException, which the catch below does not wrap.
                var cipherTextBytes = Convert.FromBase64String(cipherText);

                using (var memoryStream = new MemoryStream(cipherTextBytes))
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    using (var reader = new StreamReader(cryptoStream, Encoding.UTF8))
                    {
                        // One Read may return only part of the text, so it is read to the end.
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (System.Security.Cryptography.CryptographicException cex)
            {
                // Library crypto failures, such as a wrong key that leaves the padding invalid,
                // surface as the core CryptographicException wrapping the original; Encrypt has no
                // such wrapping.
                throw new Core.Security.Cryptography.CryptographicException(cex);
            }
        }
        /// <summary>
        /// Settings used by the four-argument Encrypt and Decrypt.
        /// </summary>
        class Default
        {
            public const string HashAlgorithm = "SHA256";
            public const int KeySize = 256;
            public const int PasswordIterations = 2;
        }
    }
}
