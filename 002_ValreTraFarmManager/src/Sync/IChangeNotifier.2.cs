/*
 * Records changes by table name and id, with Reset and Publish.
 */
namespace ValreTra.FarmManager.Sync
{
    public interface IChangeNotifier
    {
        void Reset();
        void Notify(string tableName, string id);
        void Publish();
    }

}
