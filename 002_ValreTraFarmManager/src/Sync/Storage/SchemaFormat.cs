/*
 * Describes a local table and its columns; ChangeTransactionFailResolver matches transaction field
 * names against Columns by Name, ignoring case.
 */
using System.Collections.Generic;

namespace ValreTra.FarmManager.Sync.Storage
{
    public class SyncTable
    {
        public string Name { get; set; }
        public List<SyncColumn> Columns { get; set; }
    }

    public class SyncColumn
    {
        public string Name { get; set; }
        public string DataType { get; set; }
        public int? Size { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool IsIndexed { get; set; }
    }
}
