namespace ValreTra.FarmManager.Sync
{
    /// <summary>
    /// Used to indicate that a change was made to a specific table.
    /// </summary>
    public interface IChangeNotifier
    {
        /// <summary>
        /// Expected order: Reset, then Notify for each change, then Publish once the changes are
        /// applied.
        /// </summary>
        void Reset();
        void Notify(string tableName);
        void Notify(string tableName, string rowId);
        void Publish();
    }
}
