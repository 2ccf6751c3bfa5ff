/*
 * Returns the Base64 text of the SHA-256 hash of a string's UTF-8 bytes; the 32-byte digest always
 * yields 44 characters.
 */
using ValreTra.FarmManager.Core.Security.Cryptography;
using System;
using System.Security.Cryptography;
using System.Text;

namespace ValreTra.FarmManager.Infrastructure.Security.Cryptography
{
    class SHA256 : ISHA256
    {
        public string ComputeHash(string s)
        {
            // Null and empty input are both rejected.
            if (string.IsNullOrEmpty(s)) { throw new ArgumentNullException(s); }

            using (var sha256 = new SHA256Managed())
            {
                var hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(s));
                return Convert.ToBase64String(hash);
            }
        }
    }
}
