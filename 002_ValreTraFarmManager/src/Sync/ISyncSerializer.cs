/*
 * Converts objects to text, and text back to a requested T.
 */
namespace ValreTra.FarmManager.Sync
{
    public interface ISyncSerializer
    {
        string Serialize(object o);
        T Deserialize<T>(string text);
    }
}
