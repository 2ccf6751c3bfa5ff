using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ValreTra.FarmManager.Infrastructure.ObjectMapper;

namespace ValreTra.FarmManager.Infrastructure.Data
{
	/// <summary>
	/// A table and its columns. MappedType is null for a table known only by its columns (one
	/// described by the sync server).
	/// </summary>
	public class TableMapping
	{
		public TableMapping(Type type, string tableName, Column[] columns)
		{
			MappedType = type;
			TableName = tableName;
			Columns = columns;
			PK = columns.FirstOrDefault(c => c.IsPK);
		}

		public Type MappedType { get; }

		public string TableName { get; }

		public Column[] Columns { get; }

		internal Column PK { get; }

		internal IEnumerable<Column> InsertColumns
		{
			get { return Columns.Where(c => !c.IsAutoInc); }
		}

		internal IEnumerable<Column> UpdateColumns
		{
			get { return Columns.Where(c => !c.IsPK); }
		}

		internal Column FindColumn(string name)
		{
			return Columns.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// A column of the table. Property is null when no class backs the table; ColumnType is the
		/// property's type, and the converters decide how its values are stored.
		/// </summary>
		public class Column
		{
			private readonly IList<IValueConverter> converters;

			public Column(PropertyInfo prop, IList<IValueConverter> converters, Type columnType, string name, string collation, bool isAutoInc, bool isPK, bool isIndexed, int? maxStringLength)
			{
				Property = prop;
				this.converters = converters;
				ColumnType = columnType;
				Name = name;
				Collation = collation;
				IsAutoInc = isAutoInc;
				IsPK = isPK;
				IsIndexed = isIndexed;
				MaxStringLength = maxStringLength;
				StorageType = ValueMapper.StorageType(columnType, converters);
			}

			public PropertyInfo Property { get; }

			public Type ColumnType { get; }

			public string Name { get; }

			public string Collation { get; }

			public bool IsAutoInc { get; }

			public bool IsPK { get; }

			public bool IsIndexed { get; }

			public int? MaxStringLength { get; }

			/// <summary>
			/// The type written to the database: the converter's target type, else the column type
			/// without Nullable.
			/// </summary>
			internal Type StorageType { get; }

			internal object GetValue(object obj)
			{
				return ValueMapper.ToDatabase(Property.GetValue(obj), converters);
			}

			internal void SetValue(object obj, object dbValue)
			{
				ValueMapper.SetProperty(Property, obj, dbValue, converters);
			}
		}
	}
}
