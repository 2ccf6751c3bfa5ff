/*
 * Defines the data-access contracts. IDatabase covers transactions, queries that fill new T
 * instances, table creation and insert, update, get and delete by object or primary key, plus
 * TableMapping lookup and a list of IValueConverter hooks. IDbSchema supplies IClassMap entries
 * and a callback that receives the database and the type after a table is created for it.
 * CreateTableResult tells callers whether CreateTable left the table alone, created it or migrated
 * it.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq.Expressions;

namespace ValreTra.FarmManager.Infrastructure.Data
{
	public enum CreateTableResult
	{
		NoChanges,
		Created,
		Migrated
	}

	public interface IClassMap
	{
		ClassMapping GetMapping();
	}

	public interface IDatabase : IDisposable
	{
		bool IsInTransaction { get; }
		void RunInTransaction(Action action);
		List<T> Query<T>(string query, params object[] args) where T : new();
		List<T> Query<T>(string query, Action<T> callback, params object[] args) where T : new();
		CreateTableResult CreateTable<T>();
		CreateTableResult CreateTable(Type t);
		void Insert(object o);
		bool Update(object o);
		T Get<T>(object pk) where T : new();
		T ExecuteScalar<T>(string sql, params object[] args);
		IList<IValueConverter> Converters { get; }
		TableMapping GetMapping(string tableName);
		TableMapping GetMapping(Type type);
		void AddMapping(TableMapping mapping);
		void Delete(object o);
		int Execute(string sql, params object[] args);
		CreateTableResult CreateTable(TableMapping map);
	}

	public interface IDbSchema
	{
		IEnumerable<IClassMap> GetClassMaps();
		void AfterCreateTableForType(IDatabase db, Type t);
	}

	public interface IValueConverter
	{
		Type SourceType { get; }
		Type TargetType { get; }
		object To(object obj, Type actualType);
		object From(object obj, Type actualType);
		bool ShouldConvert(Type type);
	}
}
