namespace ValreTra.FarmManager.Common.Service
{
    /// <summary>
    /// Provides symmetric encryption of text strings
    /// </summary>
    public interface ICryptoManager
    {
        /// <summary>
        /// The same key must be given to Decrypt to get the text back.
        /// </summary>
        string Encrypt(string plainText, string key);
        string Decrypt(string cipherText, string key);
    }
}
