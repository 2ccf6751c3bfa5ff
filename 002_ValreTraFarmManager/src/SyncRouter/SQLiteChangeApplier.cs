/*
 * Applies one incoming transaction to the local SQLite database. The SQL comes from
 * TransactionSqlBuilder and the values from GetParameters, which reorders them to match the
 * builder's placeholders. A constraint failure on an INSERT is retried as an UPDATE. SQLite
 * messages about missing tables or columns are rethrown as sync schema exceptions, and every other
 * error propagates.
 */
using System;
using ValreTra.FarmManager.Sync.Storage;

namespace ValreTra.FarmManager.SyncRouter
{
	public class SQLiteChangeApplier : Sync.Storage.IChangeApplier
	{
		private readonly Infrastructure.Data.IDatabase database;
		private readonly TransactionSqlBuilder sqlBuilder;

		public SQLiteChangeApplier(Infrastructure.Data.IDatabase database, TransactionSqlBuilder sqlBuilder)
		{
			if (database == null)
			{
				throw new ArgumentNullException(nameof(database));
			}

			if (sqlBuilder == null)
			{
				throw new ArgumentNullException(nameof(sqlBuilder));
			}

			this.database = database;
			this.sqlBuilder = sqlBuilder;
		}

		public virtual void Apply(Guid subid, Guid farmGuid, Sync.Transaction transaction)
		{
			if (subid == Guid.Empty)
			{
				throw new ArgumentNullException(nameof(subid));
			}

			if (transaction == null)
			{
				throw new ArgumentNullException(nameof(transaction));
			}

			string sql = sqlBuilder.BuildSql(transaction);
			object[] parameters = GetParameters(transaction);
			try
			{
				database.Execute(sql, parameters);
			}
			catch (Infrastructure.Data.SQLiteException pex)
			{
				// A constraint failure on insert is taken to mean the row already exists, so the
				// same values are applied again as an UPDATE keyed on the first field.
				if (pex.Result == Infrastructure.Data.SQLite3.Result.Constraint && transaction.txnType == "INSERT")
				{
					// Turn the insert into an update and retry
					var t = transaction;
					t.txnType = "UPDATE";
					Apply(subid, farmGuid, t);
					return;
				}

				if (!IsSchemaException(transaction, pex))
				{
					throw;
				}
			}

		}

		/// <summary>
		/// A recognized message throws a schema exception naming the table, and for column errors
		/// also the text from the last space onward. Otherwise it returns false and the caller
		/// rethrows the original error.
		/// </summary>
		private bool IsSchemaException(Sync.Transaction t, Infrastructure.Data.SQLiteException sex)
		{
			if (string.IsNullOrWhiteSpace(sex.Message))
			{
				return false;
			}

			if (sex.Message.Contains(" has no column named "))
			{
				var columnName = sex.Message.Substring(sex.Message.LastIndexOf(' '));
				throw new Sync.SyncTableColumnSchemaException(t.table, columnName, sex);
			}

			if (sex.Message.Contains("no such column"))
			{
				var columnName = sex.Message.Substring(sex.Message.LastIndexOf(' '));
				throw new Sync.SyncTableColumnSchemaException(t.table, columnName, sex);
			}

			if (sex.Message.Contains("no such table"))
			{
				throw new Sync.SyncTableSchemaException(t.table, sex);
			}

			return false;
		}

		/// <summary>
		/// The literal string "NULL" becomes a real null, changing fv in place before the values
		/// are copied.
		/// </summary>
		private object[] GetParameters(Sync.Transaction transaction)
		{
			for (var i = 0; i < transaction.fv.Count; i++)
			{
				if (transaction.fv[i] == "NULL")
				{
					transaction.fv[i] = null;
				}
			}
			// where clause is in transaction.fv[0], ignore at start if update due to sqlbuilder
			int offset = transaction.txnType == "UPDATE" ? 1 : 0;
			var parameters = new object[transaction.fv.Count];
			// For UPDATE with fv [key, a, b] this gives [a, b, key], matching SET col1=?, col2=?
			// WHERE col0=?; other types keep fv order.
			for (var i = 0; i < parameters.Length - offset; i++)
			{
				parameters[i] = transaction.fv[i + offset];
			}
			// where clause last
			if (transaction.txnType == "UPDATE")
			{
				parameters[parameters.Length - 1] = transaction.fv[0];
			}

			return parameters;
		}
	}
}
