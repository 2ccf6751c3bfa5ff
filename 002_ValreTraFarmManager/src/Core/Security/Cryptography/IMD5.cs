namespace ValreTra.FarmManager.Core.Security.Cryptography
{
    /// <summary>
    /// Provides functionality to hash strings using the MD5 algorithm
    /// </summary>
    public interface IMD5
    {
        /// <summary>
        /// Returns the hash as a string.
        /// </summary>
        string Hash(string input);
    }
}
