/*
 * Turns strings into a self-describing text token with AES, and back, using a key derived from a
 * fixed passphrase. Encrypt derives a 128-bit key with PBKDF2 from a fresh random 8-byte salt at
 * 1000 iterations, takes a random IV and emits ciphertext, IV and salt as three Base64 parts
 * joined by colons. Decrypt splits that token, re-derives the same key from the stored salt and
 * reverses the stream transform. The token layout, iteration count and key length must stay
 * identical in both directions.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ValreTra.FarmManager
{
    public class Encryption
    {
        private const string key = "ENCRYPTION_KEY_PLACEHOLDER";

         public static string Encrypt(string data)
        {
            byte[] iv;
            byte[] salt;
            byte[] encrypted;

            // Passing a salt length makes Rfc2898DeriveBytes generate a random salt, so encrypting
            // the same text twice gives different keys and tokens.
            var keyBytes = new Rfc2898DeriveBytes(key, 8, 1000);
            salt = keyBytes.Salt;
            using (AesManaged myAes = new AesManaged())
            {
                // A new AesManaged generates a random 16-byte IV, and this instance serves only to
                // supply it.
                iv = myAes.IV;
                // 16 bytes gives a 128-bit AES key, and Decrypt must request the same count from
                // the same salt.
                encrypted = Encrypt(data, keyBytes.GetBytes(16), iv);
            }

            // Base64 never contains ':', so Decrypt's split yields exactly three parts for a token
            // made here.
            return Convert.ToBase64String(encrypted) + ":" + Convert.ToBase64String(iv) + ":" + Convert.ToBase64String(salt);
        }

        public static string Decrypt(string data)
        {
            // Malformed tokens throw: fewer than three parts gives IndexOutOfRangeException, and
            // invalid Base64 gives FormatException.
            string[] split = data.Split(new[] { ':' });
            byte[] encrypted = Convert.FromBase64String(split[0]);
            byte[] iv = Convert.FromBase64String(split[1]);
            byte[] salt = Convert.FromBase64String(split[2]);

            var keyBytes = new Rfc2898DeriveBytes(key, salt, 1000);

            return Decrypt(encrypted, keyBytes.GetBytes(16), iv);
        }

        static byte[] Encrypt(string data, byte[] key, byte[] IV)
        {
            // Empty text throws as well as null, so the public Encrypt fails on an empty string.
            if (data == null || data.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (key == null || key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");
            byte[] encrypted;

            using (AesManaged aesAlg = new AesManaged())
            {
                aesAlg.Key = key;
                aesAlg.IV = IV;

                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.
                            swEncrypt.Write(data);
                        }
                        // The array is read only after the writer is disposed, because disposal
                        // closes the CryptoStream and writes the final padded block. Reading
                        // earlier would lose that block.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }

            // Return the encrypted bytes from the memory stream.
            return encrypted;
        }

        static string Decrypt(byte[] cipherText, byte[] Key, byte[] IV)
        {
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");

            // Declare the string used to hold
            // the decrypted text.
            string plaintext = null;

            // Create an AesManaged object
            // with the specified key and IV.
            using (AesManaged aesAlg = new AesManaged())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                // Create a decryptor to perform the stream transform.
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    // A wrong key or altered ciphertext usually surfaces as a
                    // CryptographicException about padding once the final block is read.
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {

                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            return plaintext;
        }
    }
}
