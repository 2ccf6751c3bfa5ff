using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace ValreTra.FarmManager.Infrastructure.Data
{
	/// <summary>
	/// Starts the configuration of a database: Database.Configure&lt;T&gt;().Named(..).Build().
	/// </summary>
	public static class Database
	{
		public static DatabaseConfiguration<T> Configure<T>() where T : IDatabase
		{
			return new DatabaseConfiguration<T>();
		}
	}

	public class DatabaseConfiguration<T> where T : IDatabase
	{
		private string name;
		private string password;
		private IEnumerable<IValueConverter> converters = Enumerable.Empty<IValueConverter>();
		private IEnumerable<IClassMap> mappings = Enumerable.Empty<IClassMap>();

		internal DatabaseConfiguration()
		{
		}

		public DatabaseConfiguration<T> Named(string name)
		{
			this.name = name;
			return this;
		}

		public DatabaseConfiguration<T> WithPassword(string password)
		{
			this.password = password;
			return this;
		}

		public DatabaseConfiguration<T> WithConverters(IEnumerable<IValueConverter> converters)
		{
			this.converters = converters;
			return this;
		}

		public DatabaseConfiguration<T> WithMappings(IEnumerable<IClassMap> mappings)
		{
			this.mappings = mappings;
			return this;
		}

		/// <summary>
		/// T is built with (name, password), and its constructor's own exception is thrown (a wrong
		/// password gives SQLiteException). The converters are added before the mappings, which
		/// are translated with them.
		/// </summary>
		public T Build()
		{
			T db;
			try
			{
				db = (T)Activator.CreateInstance(typeof(T), name, password);
			}
			catch (TargetInvocationException ex)
			{
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
				throw;
			}

			foreach (var converter in converters)
			{
				db.Converters.Add(converter);
			}

			foreach (var map in mappings)
			{
				db.AddMapping(map.GetMapping().ToTableMapping(db.Converters));
			}

			return db;
		}
	}

	/// <summary>
	/// Converters.Use&lt;A&gt;().Use&lt;B&gt;() builds the list of converters to configure.
	/// </summary>
	public static class Converters
	{
		public static ConverterList Use<T>() where T : IValueConverter, new()
		{
			return new ConverterList().Use<T>();
		}
	}

	public class ConverterList : List<IValueConverter>
	{
		public ConverterList Use<T>() where T : IValueConverter, new()
		{
			Add(new T());
			return this;
		}
	}

	public static class Mappings
	{
		public static IEnumerable<IClassMap> Use(IEnumerable<IClassMap> maps)
		{
			return maps.ToList();
		}
	}
}
