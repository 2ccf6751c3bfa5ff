/*
 * Turns a sync transaction into a parameterized SQL statement chosen by its txnType. The
 * constructor registers one builder per supported type in a dictionary, and BuildSql dispatches to
 * it. Every value becomes a "?" placeholder, so callers must bind parameters in the order each
 * builder walks the fields. Table and column names are quoted through QuoteIdentifier.
 */
using System.Collections.Generic;
using System.Text;

namespace ValreTra.FarmManager.Sync.Storage
{
	public class TransactionSqlBuilder
	{
		private readonly Dictionary<string, System.Func<Transaction, string>> builders = new Dictionary<string, System.Func<Transaction, string>>();

		public TransactionSqlBuilder()
		{
			builders["DELETE"] = BuildDeleteSql;
			builders["UPDATE"] = BuildUpdateSql;
			builders["INSERT"] = BuildInsertSql;
		}

		/// <summary>
		/// Wraps the name in double quotes and doubles any embedded quote, so a"b becomes "a""b";
		/// null is quoted as an empty name.
		/// </summary>
		private static string QuoteIdentifier(string name)
		{
			return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
		}

		private string BuildInsertSql(Transaction transaction)
		{
			var sb = new StringBuilder();
			sb.AppendFormat("INSERT INTO {0} ", QuoteIdentifier(transaction.table));
			var columns = new List<string>();
			var placeholders = new List<string>();
			foreach (var name in transaction.fn)
			{
				columns.Add(QuoteIdentifier(name));
				placeholders.Add("?");
			}
			sb.AppendFormat("({0}) ", string.Join(", ", columns));
			sb.AppendFormat("VALUES ({0})", string.Join(", ", placeholders));
			return sb.ToString();
		}

		/// <summary>
		/// fn[0] is the key column: for fields [Id, Name, Age] on Cow this yields UPDATE "Cow" SET
		/// "Name"=?, "Age"=? WHERE "Id"=?, so the key value must be bound last.
		/// </summary>
		private string BuildUpdateSql(Transaction transaction)
		{
			var sb = new StringBuilder();
			sb.AppendFormat("UPDATE {0} SET ", QuoteIdentifier(transaction.table));
			for (var i = 1; i < transaction.fn.Count; i++)
			{
				if (i > 1)
					sb.Append(", ");
				sb.AppendFormat("{0}=?", QuoteIdentifier(transaction.fn[i]));
			}
			sb.AppendFormat(" WHERE {0}=?", QuoteIdentifier(transaction.fn[0]));
			return sb.ToString();
		}

		private string BuildDeleteSql(Transaction transaction)
		{
			return string.Format("DELETE FROM {0} WHERE {1}=?", QuoteIdentifier(transaction.table), QuoteIdentifier(transaction.fn[0]));
		}

		public string BuildSql(Transaction transaction)
		{
			// The lookup uses the dictionary's default ordinal comparison, so "insert" in lower
			// case is rejected like any unknown type.
			if (!builders.TryGetValue(transaction.txnType, out System.Func<Transaction, string> builder))
			{
				throw new SyncException($"Unable to handle transaction of type {transaction.txnType}");
			}

			return builder(transaction);
		}
	}
}
