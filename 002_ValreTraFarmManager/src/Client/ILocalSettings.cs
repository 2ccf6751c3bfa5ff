/*
 * Key-value local settings, with typed reads and writes for strings, booleans and ints.
 */
namespace ValreTra.FarmManager.Client
{
    public interface ILocalSettings
    {
        string AsString(string key);
        bool AsBoolean(string key);
        int AsInt(string key);

        void SaveString(string key, string entry);

        void SaveInt(string key, int entry);

        void SaveBool(string key, bool entry);
    }
}
