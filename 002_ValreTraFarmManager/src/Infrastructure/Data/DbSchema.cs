using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Infrastructure.Data
{
	/// <summary>
	/// A module's tables, as class maps.
	/// </summary>
	public abstract class DbSchema : IDbSchema
	{
		public IEnumerable<IClassMap> GetClassMaps()
		{
			return InternalGetClassMaps();
		}

		protected abstract IEnumerable<IClassMap> InternalGetClassMaps();

		public virtual void AfterCreateTableForType(IDatabase db, Type t)
		{
		}
	}

	/// <summary>
	/// Registers each class map of a schema with the database and creates or extends its table.
	/// </summary>
	public class SchemaBuilder
	{
		private readonly IDatabase database;

		public SchemaBuilder(IDatabase database)
		{
			this.database = database ?? throw new ArgumentNullException(nameof(database));
		}

		public void Build(IDbSchema schema)
		{
			foreach (var classMap in schema.GetClassMaps())
			{
				var mapping = classMap.GetMapping();
				var table = mapping.ToTableMapping(database.Converters);
				database.AddMapping(table);
				database.CreateTable(table);
				schema.AfterCreateTableForType(database, mapping.Type);
			}
		}
	}
}
