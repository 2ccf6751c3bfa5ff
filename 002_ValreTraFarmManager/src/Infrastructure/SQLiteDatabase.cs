/*
 * Wraps one SQLite connection behind IDatabase and forwards queries, table creation, inserts,
 * updates and mappings straight to it. The constructor opens the connection and immediately probes
 * the schema, so an unusable database fails at construction. RunInTransaction is the only public
 * way to start a transaction. It serialises callers through a static semaphore, begins, runs the
 * action and commits; on any exception it rolls back, logs and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Infrastructure
{
	public class SQLiteDatabase : IDatabase
	{
		public const string DefaultFilename = "fm.db";
		/// <summary>
		/// Initial count 1 and maximum 1 let one transaction run at a time across all instances. On
		/// Windows the name shares the semaphore with every process that opens the same name;
		/// elsewhere it is unnamed and limited to this process.
		/// </summary>
		static readonly Semaphore transactionLock = new Semaphore(1, 1, System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows) ? "FarmManager Database Transaction" : null);
		
		public static string GetFullFilename(string name)
		{
			// Any name other than the default, compared case-insensitively, is used unchanged as
			// the path.
			if (!string.Equals(DefaultFilename, name, StringComparison.OrdinalIgnoreCase)) {
				return name;
			}
			
			throw new NotImplementedException("SQLiteDatabase");
		}

		private SQLiteConnection connection;
		
		public SQLiteDatabase(string name, string password = null)
		{
			Setup(new SQLiteConnection(GetFullFilename(name), password));
		}
		
		private void Setup(SQLiteConnection connection)
		{
			if (connection == null) {
				throw new ArgumentNullException("connection");
			}
			
			this.connection = connection;
			
			try
			{
				// The count query forces SQLite to read the schema, so a file that cannot be read
				// fails here, and the failed connection is closed before the exception is
				// rethrown.
				this.connection.ExecuteScalar<int>("SELECT COUNT(*) FROM sqlite_master");
			}
			catch (Exception)
			{
				this.connection.Close();
				throw;
			}
		}
		
		public bool IsInTransaction
		{
			get {
				return connection.IsInTransaction;
			}
		}
		
		public void RunInTransaction(Action action)
		{
			// The semaphore is not reentrant, so calling RunInTransaction from inside the action
			// blocks forever on this wait.
			transactionLock.WaitOne();
			
			try
			{
				BeginTransaction();
				
				action.Invoke();
				
				CommitTransaction();
			}
			catch (Exception ex)
			{
				// A failure in begin, the action or commit undoes the transaction and is logged as
				// the inner exception of a "Transaction Rollback" exception; then the original
				// exception is rethrown.
				RollbackTransaction();
				LogManager.Log<SQLiteDatabase>(new Exception("Transaction Rollback", ex));
				throw;
			}
			finally
			{
				// Released in finally, so a failed transaction does not keep later callers
				// waiting.
				transactionLock.Release();
			}
		}
		
		public List<T> Query<T>(string query, params object[] args) where T : new()
		{
			return connection.Query<T>(query, args);
		}
		
		public List<T> Query<T>(string query, Action<T> callback, params object[] args) where T : new()
		{
			return connection.Query<T>(query, callback, args);
		}
		
		public CreateTableResult CreateTable<T>()
		{
			return CreateTable(typeof(T));
		}
		
		public CreateTableResult CreateTable(Type type)
		{
			int r = connection.CreateTable(type);
			
			// A row count of 1 or more reports Created, while 0 or less reports NoChanges.
			if (r <= 0)
				return CreateTableResult.NoChanges;
			else
				return CreateTableResult.Created;		
		}
		
		public CreateTableResult CreateTable(TableMapping map)
		{
			int r = connection.CreateTable(map);
			
			if (r <= 0)
				return CreateTableResult.NoChanges;
			else
				return CreateTableResult.Created;		
		}
		
		public void Insert(object o)
		{
			connection.Insert(o);
		}
		
		public bool Update(object o)
		{
			// True when the returned row count is at least 1 and false for 0.
			return connection.Update(o) > 0;
		}
		
		public T Get<T>(object pk) where T : new()
		{
			return connection.Get<T>(pk);
		}
		
		public IList<IValueConverter> Converters
		{
			get {
				return connection.Converters;
			}
		}
		
		public TableMapping GetMapping(string tableName)
		{
			return connection.GetMapping(tableName);
		}
		
		public TableMapping GetMapping(Type type)
		{
			return connection.GetMapping(type);
		}
		
		public void AddMapping(TableMapping mapping)
		{
			connection.AddMapping(mapping);
		}
		
		public void Delete(object o)
		{
			connection.Delete<object>(o);
		}
		
		public int Execute(string sql, params object[] args)
		{
			return connection.Execute(sql, args);
		}
		
		public T ExecuteScalar<T>(string sql, params object[] args)
		{
			// The untyped result is cast to T, so T must match the runtime type the connection
			// returns or the cast throws.
			return (T) connection.ExecuteScalar(typeof(T), sql, args);
		}
		
		public void Dispose()
		{
			connection.Dispose();
		}

		private void BeginTransaction()
		{
			// A second begin on a connection that is already in a transaction throws instead of
			// nesting.
			if (this.IsInTransaction) {
				throw new InvalidOperationException("The connection must not already be in a transaction when BeginTransaction is called");
			}
			
			connection.BeginTransaction();
		}
		
		private void CommitTransaction()
		{
			connection.Commit();
		}
		
		private void RollbackTransaction()
		{
			connection.Rollback();
		}
	}
}
