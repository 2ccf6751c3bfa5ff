using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using SQLite;
using SQLitePCL;
using ValreTra.FarmManager.Infrastructure.Data.Sql;
using ValreTra.FarmManager.Infrastructure.ObjectMapper;

namespace ValreTra.FarmManager.Infrastructure.Data
{
	/// <summary>
	/// One connection to an SQLite database file, encrypted when a password is given. Statements
	/// take their values as "?" parameters, converted like mapped properties.
	/// </summary>
	public class SQLiteConnection : IDisposable
	{
		private readonly Dictionary<Type, TableMapping> mappingsByType = new Dictionary<Type, TableMapping>();
		private readonly Dictionary<string, TableMapping> mappingsByName = new Dictionary<string, TableMapping>(StringComparer.OrdinalIgnoreCase);
		private sqlite3 handle;

		static SQLiteConnection()
		{
			Batteries_V2.Init();
		}

		/// <summary>
		/// A wrong password is not detected here: the first read fails with "file is not a
		/// database".
		/// </summary>
		public SQLiteConnection(string path, string password)
		{
			var flags = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex;
			var rc = raw.sqlite3_open_v2(path, out handle, (int)flags, null);
			if (rc == raw.SQLITE_OK && !string.IsNullOrEmpty(password))
			{
				rc = raw.sqlite3_key(handle, Encoding.UTF8.GetBytes(password));
			}

			if (rc != raw.SQLITE_OK)
			{
				var ex = Error(rc);
				Close();
				throw ex;
			}
		}

		public IList<IValueConverter> Converters { get; } = new List<IValueConverter>();

		public bool IsInTransaction
		{
			get { return raw.sqlite3_get_autocommit(handle) == 0; }
		}

		public TableMapping GetMapping(string tableName)
		{
			TableMapping map;
			return mappingsByName.TryGetValue(tableName, out map) ? map : null;
		}

		public TableMapping GetMapping(Type type)
		{
			TableMapping map;
			return mappingsByType.TryGetValue(type, out map) ? map : null;
		}

		public void AddMapping(TableMapping mapping)
		{
			if (mapping.MappedType != null)
			{
				mappingsByType[mapping.MappedType] = mapping;
			}

			mappingsByName[mapping.TableName] = mapping;
		}

		public int CreateTable(Type type)
		{
			return CreateTable(RequireMapping(type));
		}

		/// <summary>
		/// Creates the table, or adds the mapped columns an existing table lacks, and creates the
		/// indexes. Returns 1 for a new table, else the number of columns added.
		/// </summary>
		public int CreateTable(TableMapping map)
		{
			var existing = new HashSet<string>(Query<ColumnInfo>(TableSql.ColumnNames(), map.TableName).Select(c => c.Name), StringComparer.OrdinalIgnoreCase);
			var result = 0;
			if (existing.Count == 0)
			{
				Execute(TableSql.CreateTable(map));
				result = 1;
			}
			else
			{
				foreach (var column in map.Columns.Where(c => !existing.Contains(c.Name)))
				{
					Execute(TableSql.AddColumn(map, column));
					result++;
				}
			}

			foreach (var column in map.Columns.Where(c => c.IsIndexed))
			{
				Execute(TableSql.CreateIndex(map, column));
			}

			return result;
		}

		/// <summary>
		/// Writes an autoincrement key back to the object.
		/// </summary>
		public int Insert(object obj)
		{
			var map = RequireMapping(obj.GetType());
			var count = Execute(TableSql.Insert(map), map.InsertColumns.Select(c => c.GetValue(obj)).ToArray());
			if (map.PK != null && map.PK.IsAutoInc)
			{
				map.PK.SetValue(obj, raw.sqlite3_last_insert_rowid(handle));
			}

			return count;
		}

		public int Update(object obj)
		{
			var map = RequireMapping(obj.GetType());
			var args = map.UpdateColumns.Select(c => c.GetValue(obj)).ToList();
			args.Add(map.PK?.GetValue(obj));
			return Execute(TableSql.Update(map), args.ToArray());
		}

		public int Delete<T>(T obj)
		{
			var map = RequireMapping(obj.GetType());
			return Execute(TableSql.Delete(map), map.PK?.GetValue(obj));
		}

		/// <summary>
		/// Returns null when no row has the key.
		/// </summary>
		public T Get<T>(object pk) where T : new()
		{
			return Query<T>(TableSql.SelectByKey(RequireMapping(typeof(T))), pk).FirstOrDefault();
		}

		public List<T> Query<T>(string sql, params object[] args) where T : new()
		{
			return Query<T>(sql, (Action<T>)null, args);
		}

		/// <summary>
		/// Result columns fill T through its mapping when T is mapped; other columns, and every
		/// column of an unmapped T, fill the public property of the same name (case ignored, not
		/// [Ignore]). The callback sees each row as it is read.
		/// </summary>
		public List<T> Query<T>(string sql, Action<T> callback, params object[] args) where T : new()
		{
			var map = GetMapping(typeof(T));
			var rows = new List<T>();
			using (var stmt = Prepare(sql, args))
			{
				var count = raw.sqlite3_column_count(stmt);
				var setters = new Action<object, object>[count];
				for (var i = 0; i < count; i++)
				{
					setters[i] = Setter(map, typeof(T), raw.sqlite3_column_name(stmt, i).utf8_to_string());
				}

				while (Step(stmt) == raw.SQLITE_ROW)
				{
					var row = new T();
					for (var i = 0; i < count; i++)
					{
						setters[i]?.Invoke(row, ReadColumn(stmt, i));
					}

					callback?.Invoke(row);
					rows.Add(row);
				}
			}

			return rows;
		}

		/// <summary>
		/// NULL or no row gives default(T).
		/// </summary>
		public T ExecuteScalar<T>(string sql, params object[] args)
		{
			return (T)ExecuteScalar(typeof(T), sql, args);
		}

		/// <summary>
		/// NULL or no row gives the type's default: null for a reference or Nullable type.
		/// </summary>
		public object ExecuteScalar(Type type, string sql, params object[] args)
		{
			object value = null;
			using (var stmt = Prepare(sql, args))
			{
				if (Step(stmt) == raw.SQLITE_ROW)
				{
					value = ValueMapper.FromDatabase(ReadColumn(stmt, 0), type, Converters);
				}
			}

			if (value == null && type.IsValueType && Nullable.GetUnderlyingType(type) == null)
			{
				return Activator.CreateInstance(type);
			}

			return value;
		}

		/// <summary>
		/// Returns the number of rows changed.
		/// </summary>
		public int Execute(string sql, params object[] args)
		{
			using (var stmt = Prepare(sql, args))
			{
				while (Step(stmt) == raw.SQLITE_ROW)
				{
				}
			}

			return raw.sqlite3_changes(handle);
		}

		public void BeginTransaction()
		{
			Execute("BEGIN TRANSACTION");
		}

		public void Commit()
		{
			Execute("COMMIT");
		}

		/// <summary>
		/// Does nothing when no transaction is open (SQLite may already have rolled it back).
		/// </summary>
		public void Rollback()
		{
			if (IsInTransaction)
			{
				Execute("ROLLBACK");
			}
		}

		public void Close()
		{
			if (handle != null)
			{
				handle.Dispose();
				handle = null;
			}
		}

		public void Dispose()
		{
			Close();
		}

		private TableMapping RequireMapping(Type type)
		{
			var map = GetMapping(type);
			if (map == null)
			{
				throw new ArgumentException("No mapping for " + type.FullName);
			}

			return map;
		}

		private Action<object, object> Setter(TableMapping map, Type type, string columnName)
		{
			var column = map?.FindColumn(columnName);
			if (column?.Property != null)
			{
				return column.SetValue;
			}

			var prop = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.FirstOrDefault(p => p.CanWrite && string.Equals(p.Name, columnName, StringComparison.OrdinalIgnoreCase) && !p.IsDefined(typeof(IgnoreAttribute), true));
			if (prop == null)
			{
				return null;
			}

			return (obj, value) => ValueMapper.SetProperty(prop, obj, value, Converters);
		}

		private sqlite3_stmt Prepare(string sql, object[] args)
		{
			sqlite3_stmt stmt;
			var rc = raw.sqlite3_prepare_v2(handle, sql, out stmt);
			if (rc != raw.SQLITE_OK)
			{
				var ex = Error(rc);
				stmt?.Dispose();
				throw ex;
			}

			for (var i = 0; args != null && i < args.Length; i++)
			{
				rc = Bind(stmt, i + 1, ValueMapper.ToDatabase(args[i], Converters));
				if (rc != raw.SQLITE_OK)
				{
					var ex = Error(rc);
					stmt.Dispose();
					throw ex;
				}
			}

			return stmt;
		}

		private static int Bind(sqlite3_stmt stmt, int index, object value)
		{
			switch (value)
			{
				case null:
					return raw.sqlite3_bind_null(stmt, index);
				case long l:
					return raw.sqlite3_bind_int64(stmt, index, l);
				case double d:
					return raw.sqlite3_bind_double(stmt, index, d);
				case byte[] bytes:
					return raw.sqlite3_bind_blob(stmt, index, bytes);
				default:
					return raw.sqlite3_bind_text(stmt, index, (string)value);
			}
		}

		private int Step(sqlite3_stmt stmt)
		{
			var rc = raw.sqlite3_step(stmt);
			if (rc != raw.SQLITE_ROW && rc != raw.SQLITE_DONE)
			{
				throw Error(rc);
			}

			return rc;
		}

		private static object ReadColumn(sqlite3_stmt stmt, int index)
		{
			switch (raw.sqlite3_column_type(stmt, index))
			{
				case raw.SQLITE_INTEGER:
					return raw.sqlite3_column_int64(stmt, index);
				case raw.SQLITE_FLOAT:
					return raw.sqlite3_column_double(stmt, index);
				case raw.SQLITE_TEXT:
					return raw.sqlite3_column_text(stmt, index).utf8_to_string();
				case raw.SQLITE_BLOB:
					return raw.sqlite3_column_blob(stmt, index).ToArray();
				default:
					return null;
			}
		}

		private SQLiteException Error(int rc)
		{
			return new SQLiteException((SQLite3.Result)rc, raw.sqlite3_errmsg(handle).utf8_to_string());
		}

		private class ColumnInfo
		{
			public string Name { get; set; }
		}
	}
}
