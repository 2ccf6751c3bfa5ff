/*
 * Hashes a string's UTF-8 bytes with MD5 and returns the 16-byte digest as 32 lowercase hex
 * characters, high nibble first.
 */
using ValreTra.FarmManager.Core.Security.Cryptography;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;
using System.Text;

namespace ValreTra.FarmManager.Infrastructure.Security.Cryptography
{
    public class MD5 : IMD5
    {
        /// <summary>
        /// Maps a nibble to an ASCII hex digit: 3 gives '3', and 11 gives 0x57 + 11 = 'b'.
        /// </summary>
        static int hex(int v) { return (v < 10) ? 0x30 + v : 0x57 + v; }

        public string Hash(string input)
        {
            using (var md5 = new MD5CryptoServiceProvider()) { 
                var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
            
                var chars = new char[32]; for (var i = 0; i < 16; ++i) { chars[i * 2] = (char)hex(bytes[i] >> 4); chars[i * 2 + 1] = (char)hex(bytes[i] & 0x0f); }

                return new string(chars);
            }
        }
    }
}
