/*
 * Keychain of string values; Get can take a default.
 */
namespace ValreTra.FarmManager
{
    public interface IKeychain
    {
        string Get(string key, string defaultValue = null);

        void Set(string key, string value);

        void Delete(string key);
    }
}
