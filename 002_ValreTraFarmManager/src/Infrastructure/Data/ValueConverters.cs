using System;
using System.Globalization;
using System.Linq;

namespace ValreTra.FarmManager.Infrastructure.Data
{
	/// <summary>
	/// Stores an enum as the first letter of its name, as the sync wire format does.
	/// </summary>
	public class EnumToStringConverter : IValueConverter
	{
		public Type SourceType
		{
			get { return typeof(Enum); }
		}

		public Type TargetType
		{
			get { return typeof(string); }
		}

		public object To(object obj, Type actualType)
		{
			return obj.ToString().Substring(0, 1);
		}

		/// <summary>
		/// The first member whose name starts with the stored letter.
		/// </summary>
		public object From(object obj, Type actualType)
		{
			var letter = Convert.ToString(obj, CultureInfo.InvariantCulture)[0];
			return Enum.Parse(actualType, Enum.GetNames(actualType).First(n => n[0] == letter));
		}

		public bool ShouldConvert(Type type)
		{
			return type.IsEnum;
		}
	}

	/// <summary>
	/// Stores a bool as "Y" or "N".
	/// </summary>
	public class BoolToStringConverter : IValueConverter
	{
		public Type SourceType
		{
			get { return typeof(bool); }
		}

		public Type TargetType
		{
			get { return typeof(string); }
		}

		public object To(object obj, Type actualType)
		{
			return (bool)obj ? "Y" : "N";
		}

		public object From(object obj, Type actualType)
		{
			return "Y".Equals(obj);
		}

		public bool ShouldConvert(Type type)
		{
			return type == typeof(bool);
		}
	}

	/// <summary>
	/// Stores a Guid as upper-case text, e.g. "0F8FAD5B-D9CB-469F-A165-70867728950E".
	/// </summary>
	public class GuidToStringConverter : IValueConverter
	{
		public Type SourceType
		{
			get { return typeof(Guid); }
		}

		public Type TargetType
		{
			get { return typeof(string); }
		}

		public object To(object obj, Type actualType)
		{
			return ((Guid)obj).ToString("D").ToUpperInvariant();
		}

		public object From(object obj, Type actualType)
		{
			return new Guid(Convert.ToString(obj, CultureInfo.InvariantCulture));
		}

		public bool ShouldConvert(Type type)
		{
			return type == typeof(Guid);
		}
	}
}
