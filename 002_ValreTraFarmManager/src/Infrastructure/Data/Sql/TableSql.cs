/*
 * Builds the SQL text that SQLiteConnection runs for a TableMapping: creating the table, adding
 * columns, creating indexes, looking up column names, and the insert, update, delete and
 * select-by-key statements. Column declarations come from Declaration and SqlType, which read the
 * column's StorageType, so a registered converter decides the SQL type.
 */
using System;
using System.Linq;
using Column = ValreTra.FarmManager.Infrastructure.Data.TableMapping.Column;

namespace ValreTra.FarmManager.Infrastructure.Data.Sql
{
	/// <summary>
	/// SQL text for a mapped table. Names are quoted; values are always "?" parameters.
	/// </summary>
	internal static class TableSql
	{
		public static string CreateTable(TableMapping map)
		{
			// Only here do key columns get their key clauses. For example, Id (int, key,
			// autoincrement) and Name (string, length 50) give CREATE TABLE "Farm" ("Id" integer
			// PRIMARY KEY AUTOINCREMENT, "Name" varchar(50)).
			return "CREATE TABLE " + Quote(map.TableName) + " (" + string.Join(", ", map.Columns.Select(c => Declaration(c, true))) + ")";
		}

		/// <summary>
		/// SQLite cannot add a key column to an existing table, so the key clauses are left out.
		/// </summary>
		public static string AddColumn(TableMapping map, Column column)
		{
			return "ALTER TABLE " + Quote(map.TableName) + " ADD COLUMN " + Declaration(column, false);
		}

		public static string CreateIndex(TableMapping map, Column column)
		{
			// The index is named table_column, e.g. "Farm_Name". IF NOT EXISTS lets CreateTable
			// run again on an existing table without failing.
			return "CREATE INDEX IF NOT EXISTS " + Quote(map.TableName + "_" + column.Name) + " ON " + Quote(map.TableName) + " (" + Quote(column.Name) + ")";
		}

		public static string ColumnNames()
		{
			// The table name is the parameter. The alias matches the Name property that
			// SQLiteConnection fills, and no rows means the table does not exist yet.
			return "SELECT name AS Name FROM pragma_table_info(?)";
		}

		public static string Insert(TableMapping map)
		{
			// Autoincrement columns are left out so SQLite assigns the key. The list is built once
			// so names and placeholders come out in the same order.
			var columns = map.InsertColumns.ToList();
			return "INSERT INTO " + Quote(map.TableName) + " (" + string.Join(", ", columns.Select(c => Quote(c.Name))) + ") VALUES (" + string.Join(", ", columns.Select(c => "?")) + ")";
		}

		/// <summary>
		/// Parameters: the non-key columns in mapping order, then the key.
		/// </summary>
		public static string Update(TableMapping map)
		{
			return "UPDATE " + Quote(map.TableName) + " SET " + string.Join(", ", map.UpdateColumns.Select(c => Quote(c.Name) + " = ?")) + " WHERE " + Quote(Key(map).Name) + " = ?";
		}

		public static string Delete(TableMapping map)
		{
			return "DELETE FROM " + Quote(map.TableName) + " WHERE " + Quote(Key(map).Name) + " = ?";
		}

		public static string SelectByKey(TableMapping map)
		{
			return "SELECT * FROM " + Quote(map.TableName) + " WHERE " + Quote(Key(map).Name) + " = ?";
		}

		private static Column Key(TableMapping map)
		{
			if (map.PK == null)
			{
				// Update, Delete and SelectByKey all go through here, so a keyless table fails
				// before any SQL is built.
				throw new NotSupportedException("Table " + map.TableName + " has no primary key");
			}

			return map.PK;
		}

		private static string Declaration(Column column, bool withKey)
		{
			var sql = Quote(column.Name) + " " + SqlType(column);
			if (withKey && column.IsPK)
			{
				sql += " PRIMARY KEY";
				if (column.IsAutoInc)
				{
					sql += " AUTOINCREMENT";
				}
			}

			if (!string.IsNullOrEmpty(column.Collation))
			{
				sql += " COLLATE " + column.Collation;
			}

			return sql;
		}

		private static string SqlType(Column column)
		{
			var t = column.StorageType;
			if (t == typeof(string))
			{
				return column.MaxStringLength.HasValue ? "varchar(" + column.MaxStringLength.Value + ")" : "varchar";
			}

			// A bool or enum reaches here only when no converter matches it. With
			// BoolToStringConverter or EnumToStringConverter registered, StorageType is string and
			// the column is declared varchar.
			if (t == typeof(bool) || t == typeof(byte) || t == typeof(short) || t == typeof(int) || t == typeof(long) || t.IsEnum)
			{
				return "integer";
			}

			if (t == typeof(float) || t == typeof(double) || t == typeof(decimal))
			{
				return "float";
			}

			if (t == typeof(DateTime))
			{
				return "datetime";
			}

			if (t == typeof(byte[]))
			{
				return "blob";
			}

			// Any other type, such as a Guid with no converter, is declared as text.
			return "varchar";
		}

		private static string Quote(string name)
		{
			return "\"" + name + "\"";
		}
	}
}
