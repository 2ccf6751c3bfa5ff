/*
 * Returns the SyncTable description for a table name.
 */
namespace ValreTra.FarmManager.Sync.Storage
{
    public interface ISyncSchemaProvider
    {       
        SyncTable GetTable(string name);
    }
}
