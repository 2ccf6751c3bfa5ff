/*
 * Recovers from a change that failed because a local table or column is missing. Resolve fetches
 * the table definition from the schema provider and converts it into a TableMapping through the
 * Translate overloads. It then creates the table and lets
 * ChangeTransactionFailResolver.ModifyTransaction decide whether the transaction can be retried.
 * Any other error, or a table the provider returns as null, yields Throw.
 */
using System;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync.Storage;
using Column = ValreTra.FarmManager.Infrastructure.Data.TableMapping.Column;

namespace ValreTra.FarmManager.SyncRouter
{
	public class MigrateSchemaFailResolver : IChangeApplierFailResolver
	{
		private readonly ISyncSchemaProvider schemaProvider;
		private readonly IDatabase database;

		public MigrateSchemaFailResolver(ISyncSchemaProvider schemaProvider, IDatabase database)
		{
			if (schemaProvider == null)
			{
				throw new ArgumentNullException(nameof(schemaProvider));
			}

			if (database == null)
			{
				throw new ArgumentNullException(nameof(database));
			}

			this.schemaProvider = schemaProvider;
			this.database = database;
		}

		/// <summary>
		/// Checks run in order on the lower-cased name, so substring tests come first:
		/// "nvarchar(50)" is string and "datetime" is DateTime through "time". Only exact "int" or
		/// "bit" map to int, which leaves names such as "bigint" to the string fallback.
		/// </summary>
		public Type Translate(string dataType)
		{
			if (dataType == null)
			{
				throw new ArgumentNullException(nameof(dataType));
			}

			var lc = dataType.ToLower();

			if (lc.Contains("char") || lc.Contains("text"))
			{
				return typeof(string);
			}

			if (lc == "int" || lc == "bit")
			{
				return typeof(int);
			}

			if (lc == "uniqueidentifier")
			{
				return typeof(Guid);
			}

			if (lc.Contains("date") || lc.Contains("time"))
			{
				return typeof(DateTime);
			}

			if (lc == "varbinary" || lc == "image")
			{
				return typeof(byte[]);
			}

			if (lc == "float" || lc == "double" || lc == "decimal")
			{
				return typeof(double);
			}
			return typeof(string);
		}

		public Column Translate(SyncColumn column)
		{
			if (column == null)
			{
				throw new ArgumentNullException(nameof(column));
			}

			// A missing or non-positive size becomes 140, so a column declared with size 0 is
			// created as 140 wide.
			var size = column.Size ?? 0;
			if (size <= 0)
			{
				size = 140;
			}

			return new Column(
							  null,
							  database.Converters,
							  Translate(column.DataType),
							  column.Name,
							  "NOCASE", false,
							  column.IsPrimaryKey,
							  column.IsIndexed,
							  size
							 );
		}

		public TableMapping Translate(SyncTable table)
		{
			if (table == null)
			{
				throw new ArgumentNullException(nameof(table));
			}

			var cols = new System.Collections.Generic.List<Column>();
			foreach (var column in table.Columns)
			{
				cols.Add(Translate(column));
			}

			return new TableMapping(null, table.Name, cols.ToArray());

		}
		/// <summary>
		/// Only a SyncSchemaException or a derived type is handled. The table is created before
		/// ModifyTransaction runs, and Retry is returned only when it reports true.
		/// </summary>
		public ResolutionResult Resolve(Exception ex, Guid subscriptionid, Guid farmGuid, Sync.Transaction t)
		{
			if (!(ex is Sync.SyncSchemaException))
			{
				return ResolutionResult.Throw;
			}

			var table = schemaProvider.GetTable(t.table);
			if (table == null)
			{
				return ResolutionResult.Throw;
			}

			var schema = Translate(table);
			database.CreateTable(schema);
			return ChangeTransactionFailResolver.ModifyTransaction(table, t) ? ResolutionResult.Retry : ResolutionResult.Throw;
		}

	}
}
