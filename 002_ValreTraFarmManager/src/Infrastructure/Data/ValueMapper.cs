using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Infrastructure.ObjectMapper
{
	/// <summary>
	/// Turns property and parameter values into what SQLite stores, and stored values back, using
	/// the registered converters first. Stored values are null, long, double, string or byte[]:
	/// dates become "yyyy-MM-ddTHH:mm:ss" text (DateTime.MinValue becomes null, as on the wire),
	/// decimals become doubles.
	/// </summary>
	internal static class ValueMapper
	{
		private const string DateFormat = "yyyy-MM-ddTHH:mm:ss";

		public static object ToDatabase(object value, IList<IValueConverter> converters)
		{
			if (value == null)
			{
				return null;
			}

			var type = value.GetType();
			var converter = Find(converters, type);
			if (converter != null)
			{
				value = converter.To(value, type);
			}

			switch (value)
			{
				case null:
					return null;
				case string s:
					return s;
				case byte[] bytes:
					return bytes;
				case DateTime date:
					return date == DateTime.MinValue ? null : date.ToString(DateFormat, CultureInfo.InvariantCulture);
				case bool b:
					return b ? 1L : 0L;
				case Enum e:
					return Convert.ToInt64(e, CultureInfo.InvariantCulture);
				case decimal _:
				case double _:
				case float _:
					return Convert.ToDouble(value, CultureInfo.InvariantCulture);
				case byte _:
				case sbyte _:
				case short _:
				case ushort _:
				case int _:
				case uint _:
				case long _:
					return Convert.ToInt64(value, CultureInfo.InvariantCulture);
				default:
					return value.ToString();
			}
		}

		/// <summary>
		/// Returns null for a null value, whatever the type.
		/// </summary>
		public static object FromDatabase(object value, Type type, IList<IValueConverter> converters)
		{
			if (value == null)
			{
				return null;
			}

			var t = Nullable.GetUnderlyingType(type) ?? type;
			var converter = Find(converters, t);
			if (converter != null)
			{
				return converter.From(value, t);
			}

			if (t.IsInstanceOfType(value))
			{
				return value;
			}

			if (t == typeof(string))
			{
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			}

			if (t == typeof(DateTime))
			{
				return DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
			}

			if (t == typeof(Guid))
			{
				return new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
			}

			if (t.IsEnum)
			{
				return value is string name ? Enum.Parse(t, name) : Enum.ToObject(t, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}

			return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A null leaves a non-nullable value-type property as it was.
		/// </summary>
		public static void SetProperty(PropertyInfo prop, object obj, object dbValue, IList<IValueConverter> converters)
		{
			var value = FromDatabase(dbValue, prop.PropertyType, converters);
			if (value == null && prop.PropertyType.IsValueType && Nullable.GetUnderlyingType(prop.PropertyType) == null)
			{
				return;
			}

			prop.SetValue(obj, value);
		}

		public static Type StorageType(Type type, IList<IValueConverter> converters)
		{
			var t = Nullable.GetUnderlyingType(type) ?? type;
			var converter = Find(converters, t);
			return converter != null ? converter.TargetType : t;
		}

		private static IValueConverter Find(IList<IValueConverter> converters, Type type)
		{
			return converters?.FirstOrDefault(c => c.ShouldConvert(type));
		}
	}
}
