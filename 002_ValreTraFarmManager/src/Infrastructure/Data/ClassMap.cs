/*
 * A subclass describes how T maps to a table. Table sets the name, and Map and PrimaryKey add
 * ColumnMapping entries whose AutoIncrement and Indexed calls chain flags. ClassMapping collects
 * them and defaults the table name to the type's name. ToTableMapping turns each column into a
 * TableMapping.Column using the property's own type and the given converters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace ValreTra.FarmManager.Infrastructure.Data
{
	/// <summary>
	/// Maps T's properties to the columns of one table; subclasses declare it in their constructor.
	/// </summary>
	public abstract class ClassMap<T> : IClassMap
	{
		private readonly ClassMapping mapping = new ClassMapping(typeof(T));

		public ClassMapping GetMapping()
		{
			return mapping;
		}

		protected void Table(string name)
		{
			mapping.TableName = name;
		}

		protected ColumnMapping PrimaryKey(Expression<Func<T, object>> property, string column)
		{
			// Goes through Map, so calling both Map and PrimaryKey for one property adds two
			// columns.
			var part = Map(property, column);
			part.IsPK = true;
			return part;
		}

		protected ColumnMapping Map(Expression<Func<T, object>> property, string column)
		{
			var part = new ColumnMapping(property.GetProperty(), column);
			mapping.Columns.Add(part);
			return part;
		}
	}

	/// <summary>
	/// What a class map declares: the type, its table and the mapped columns.
	/// </summary>
	public class ClassMapping
	{
		public ClassMapping(Type type)
		{
			Type = type;
			TableName = type.Name;
		}

		public Type Type { get; }

		public string TableName { get; internal set; }

		internal List<ColumnMapping> Columns { get; } = new List<ColumnMapping>();

		internal TableMapping ToTableMapping(IList<IValueConverter> converters)
		{
			// Columns keep the order in which Map and PrimaryKey were called.
			var columns = Columns.Select(c => new TableMapping.Column(c.Property, converters, c.Property.PropertyType, c.Name, null, c.IsAutoInc, c.IsPK, c.IsIndexed, null));
			return new TableMapping(Type, TableName, columns.ToArray());
		}
	}

	public class ColumnMapping
	{
		internal ColumnMapping(PropertyInfo property, string name)
		{
			Property = property;
			Name = name;
		}

		internal PropertyInfo Property { get; }

		internal string Name { get; }

		internal bool IsPK { get; set; }

		internal bool IsAutoInc { get; private set; }

		internal bool IsIndexed { get; private set; }

		public ColumnMapping AutoIncrement()
		{
			IsAutoInc = true;
			return this;
		}

		public ColumnMapping Indexed()
		{
			IsIndexed = true;
			return this;
		}
	}
}
