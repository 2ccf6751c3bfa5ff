/*
 * Converts work type bonuses between their typed forms and stored WorkTypeBonusData rows, whose
 * Value holds the type-specific fields as JSON. Two lookup tables filled in the static constructor
 * pick the converter: by runtime class when saving and by stored bonus type when loading. The
 * public Build overloads run the chosen converter, then copy the shared identity, description and
 * statutory fields.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Configuration.Data;
using Newtonsoft.Json.Linq;

namespace ValreTra.FarmManager.Configuration.Entities
{
	public static class WorkTypeBonusBuilder
	{
		/// <summary>
		/// Keyed by exact runtime type, so a class without its own entry, even a subclass of a
		/// registered bonus, makes Build throw KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<Type, Func<IWorkTypeBonus, WorkTypeBonusData>> WorkTypeBonusDataBuilders =
			new Dictionary<Type, Func<IWorkTypeBonus, WorkTypeBonusData>>();

		/// <summary>
		/// Keyed by the stored bonus type; a type with no entry makes the loading Build throw
		/// KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<WorkTypeBonusType, Func<WorkTypeBonusData, IWorkTypeBonus>>
			WorkTypeBonusBuilders =
				new Dictionary<WorkTypeBonusType, Func<WorkTypeBonusData, IWorkTypeBonus>>();

		static WorkTypeBonusBuilder()
		{
			// bonuses to data mapping
			WorkTypeBonusDataBuilders[typeof(DateBonus)] = TranslateFromDateBonus;
			WorkTypeBonusDataBuilders[typeof(WeekDayBonus)] = TranslateFromWeekDayBonus;
			WorkTypeBonusDataBuilders[typeof(PickRateBonus)] = TranslateFromPickRateBonus;
			// data to bonuses mapping
			WorkTypeBonusBuilders[WorkTypeBonusType.Date] = TranslateToDateBonus;
			WorkTypeBonusBuilders[WorkTypeBonusType.Weekly] = TranslateToWeekDayBonus;
			WorkTypeBonusBuilders[WorkTypeBonusType.Picking] = TranslateToPickRateBonus;
		}

		private static IWorkTypeBonus TranslateToPickRateBonus(WorkTypeBonusData arg)
		{
			var json = JObject.Parse(arg.Value);
			JToken val;

			var res = new PickRateBonus();
			// Each field is optional and matched by name ignoring case; a missing field keeps the
			// new object's default.
			if (json.TryGetValue(nameof(PickRateBonus.IsTotalWeight), StringComparison.OrdinalIgnoreCase, out val))
			{
				res.IsTotalWeight = val.Value<bool>();
			}

			if (json.TryGetValue(nameof(PickRateBonus.IsWeightPerHour), StringComparison.OrdinalIgnoreCase, out val))
			{
				res.IsWeightPerHour = val.Value<bool>();
			}

			if (json.TryGetValue(nameof(PickRateBonus.TotalWeight), StringComparison.OrdinalIgnoreCase, out val))
			{
				res.TotalWeight = val.Value<decimal>();
			}

			if (json.TryGetValue(nameof(PickRateBonus.WeightPerHour), StringComparison.OrdinalIgnoreCase, out val))
			{
				res.WeightPerHour = val.Value<decimal>();
			}

			// Set before ExtractValueAndType, so a stored Type field overrides this default.
			res.Type = BonusPayType.FixedValue;
			res.Statutory = arg.Statutory;
			ExtractValueAndType(json, res);

			return res;
		}

		private static IWorkTypeBonus TranslateToWeekDayBonus(WorkTypeBonusData arg)
		{
			var json = JObject.Parse(arg.Value);
			var res = new WeekDayBonus();
			JToken val;
			// On save DayOfWeek is written as a number. Enum.TryParse accepts that numeric text as
			// well as a name, so "3" gives Wednesday. Text that does not parse leaves the default.
			if (json.TryGetValue(nameof(WeekDayBonus.DayOfWeek), StringComparison.OrdinalIgnoreCase, out val) &&
				Enum.TryParse(val.Value<string>(), true, out DayOfWeek dayOfWeek))
			{
				res.DayOfWeek = dayOfWeek;
			}

			// IsFixedValue is only read here, never written. The save path writes Type instead,
			// which ExtractValueAndType then applies over this.
			if (json.TryGetValue("IsFixedValue", StringComparison.OrdinalIgnoreCase, out val))
			{
				var x = val.Value<bool>();
				res.Type = x ? BonusPayType.FixedValue : BonusPayType.Multiplier;
			}

			ExtractValueAndType(json, res);

			return res;
		}

		/// <summary>
		/// A Type string that does not parse as a BonusPayType, ignoring case, leaves the existing
		/// Type. Numeric text parses too, and JToken.FromObject writes enums as numbers by default.
		/// Value is read as a decimal when present.
		/// </summary>
		private static void ExtractValueAndType(JObject val, WorkTypeBonus b)
		{
			JToken temp;
			if (val.TryGetValue(nameof(WorkTypeBonus.Type), StringComparison.OrdinalIgnoreCase, out temp) &&
			    Enum.TryParse(temp.Value<string>(), true, out BonusPayType type))
			{
				b.Type = type;
			}

			if (val.TryGetValue(nameof(WorkTypeBonus.Value), StringComparison.OrdinalIgnoreCase, out temp))
			{
				b.Value = temp.Value<decimal>();
			}
		}

		private static IWorkTypeBonus TranslateToDateBonus(WorkTypeBonusData arg)
		{
			var json = JObject.Parse(arg.Value);

			var res = new DateBonus();
			// Unlike the other fields, Date is read by exact key with no presence check.
			res.Date = json.Value<DateTime>(nameof(DateBonus.Date));
			JToken val;
			if (json.TryGetValue("IsFixedValue", StringComparison.OrdinalIgnoreCase, out val))
			{
				var x = val.Value<bool>();
				res.Type = x ? BonusPayType.FixedValue : BonusPayType.Multiplier;
			}

			ExtractValueAndType(json, res);

			return res;
		}

		private static WorkTypeBonusData TranslateFromPickRateBonus(IWorkTypeBonus arg)
		{
			var argCast = arg as PickRateBonus;

			// A bonus of another class fails the cast and is reported as ArgumentNullException.
			if (argCast == null)
				throw new ArgumentNullException(nameof(arg));

			var res = new WorkTypeBonusData();
			var obj = new JObject();
			obj.Add(nameof(PickRateBonus.IsTotalWeight), JToken.FromObject(argCast.IsTotalWeight));
			obj.Add(nameof(PickRateBonus.IsWeightPerHour), JToken.FromObject(argCast.IsWeightPerHour));
			obj.Add(nameof(PickRateBonus.TotalWeight), JToken.FromObject(argCast.TotalWeight));
			obj.Add(nameof(PickRateBonus.WeightPerHour), JToken.FromObject(argCast.WeightPerHour));
			obj.Add(nameof(WorkTypeBonus.Value), JToken.FromObject(argCast.Value));
			obj.Add(nameof(WorkTypeBonus.Type), JToken.FromObject(argCast.Type));
			// The JSON text becomes Value; Guid, WorkTypeGuid and Description are copied by Build,
			// not here.
			res.Value = obj.ToString();
			res.Type = WorkTypeBonusType.Picking;
			res.Statutory = arg.Statutory;

			return res;
		}

		private static WorkTypeBonusData TranslateFromWeekDayBonus(IWorkTypeBonus arg)
		{
			var argCast = arg as WeekDayBonus;

			if (argCast == null)
				throw new ArgumentNullException(nameof(arg));

			var res = new WorkTypeBonusData();
			var obj = new JObject();
			obj.Add(nameof(WeekDayBonus.DayOfWeek), JToken.FromObject(argCast.DayOfWeek));
			obj.Add(nameof(WorkTypeBonus.Value), JToken.FromObject(argCast.Value));
			obj.Add(nameof(WorkTypeBonus.Type), JToken.FromObject(argCast.Type));
			res.Value = obj.ToString();
			res.Type = WorkTypeBonusType.Weekly;
			res.Statutory = arg.Statutory;

			return res;
		}

		private static WorkTypeBonusData TranslateFromDateBonus(IWorkTypeBonus arg)
		{
			var argCast = arg as DateBonus;

			if (argCast == null)
				throw new ArgumentNullException(nameof(arg));

			var res = new WorkTypeBonusData();
			var obj = new JObject();
			obj.Add(nameof(DateBonus.Date), JToken.FromObject(argCast.Date));
			obj.Add(nameof(WorkTypeBonus.Value), JToken.FromObject(argCast.Value));
			obj.Add(nameof(WorkTypeBonus.Type), JToken.FromObject(argCast.Type));
			res.Value = obj.ToString();
			res.Type = WorkTypeBonusType.Date;
			res.Statutory = arg.Statutory;

			return res;
		}

		public static IWorkTypeBonus Build(WorkTypeBonusData bonus)
		{
			// The converter fills the payload fields; the common fields are copied afterwards so
			// no converter has to set them.
			var res = WorkTypeBonusBuilders[bonus.Type](bonus);
			res.Guid = bonus.Guid;
			res.WorkTypeGuid = bonus.WorkTypeGuid;
			res.Description = bonus.Description;
			res.Statutory = bonus.Statutory;
			return res;
		}

		public static WorkTypeBonusData Build(IWorkTypeBonus workTypeBonus)
		{
			// Dispatches on the object's runtime class, not on its declared interface type.
			var res = WorkTypeBonusDataBuilders[workTypeBonus.GetType()](workTypeBonus);
			res.Guid = workTypeBonus.Guid;
			res.WorkTypeGuid = workTypeBonus.WorkTypeGuid;
			res.Description = workTypeBonus.Description;
			res.Statutory = workTypeBonus.Statutory;
			return res;
		}
	}
}
