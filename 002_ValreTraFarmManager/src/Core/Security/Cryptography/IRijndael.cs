/*
 * Rijndael text encryption in two overload pairs. The short pair takes only pass phrase, salt and
 * init vector. The long pair also takes the hash algorithm name, password iteration count and key
 * size, so both sides of a round trip must pass the same values.
 */
namespace ValreTra.FarmManager.Core.Security.Cryptography
{
    /// <summary>
    /// Provides encryption and decryption functionality of text using the Rijndael algorithm
    /// </summary>
    public interface IRijndael
    {
        string Encrypt(string plainText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize);

        string Encrypt(string plainText, string passPhrase, string saltValue, string initVector);
        string Decrypt(string cipherText, string passPhrase, string saltValue, string initVector);

        string Decrypt(string cipherText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize);
    }
}
