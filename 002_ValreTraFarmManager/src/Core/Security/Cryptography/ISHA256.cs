/*
 * Hashes a string with SHA-256, returning a string.
 */
namespace ValreTra.FarmManager.Core.Security.Cryptography
{
    public interface ISHA256
    {
        string ComputeHash(string s);
    }
}
