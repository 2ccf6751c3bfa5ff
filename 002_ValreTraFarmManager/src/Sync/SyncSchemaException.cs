/*
 * Exceptions for mismatches between a transaction and the local schema; SyncTableSchemaException
 * adds the table name and SyncTableColumnSchemaException adds the column name.
 * ChangeTransactionFailResolver treats any of them on an Insert or Update as a case where dropping
 * unknown fields and retrying may help.
 */
using System;

namespace ValreTra.FarmManager.Sync
{
    public class SyncSchemaException : SyncException
    {
        public SyncSchemaException()
        {
        }

        public SyncSchemaException(string message) : base(message)
        {
        }

        public SyncSchemaException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class SyncTableSchemaException : SyncSchemaException
    {
        public SyncTableSchemaException(string tableName)
        {
            TableName = tableName;
        }
        /// <summary>
        /// With an inner exception the message passed to the base is empty, and the table name is
        /// kept only in TableName.
        /// </summary>
        public SyncTableSchemaException(string tableName, Exception inner) : base(string.Empty, inner)
        {
            TableName = tableName;
        }
        public string TableName { get; private set; }
    }

    public class SyncTableColumnSchemaException : SyncTableSchemaException
    {
        public SyncTableColumnSchemaException(string tableName, string columnName) : base(tableName)
        {
            ColumnName = columnName;
        }
        public SyncTableColumnSchemaException(string tableName, string columnName, Exception inner) : base(tableName, inner)
        {
            ColumnName = columnName;
        }
        public string ColumnName { get; private set; }
    }
}
