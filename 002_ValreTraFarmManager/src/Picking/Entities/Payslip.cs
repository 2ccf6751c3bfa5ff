/*
 * Holds one picker's payslip for a date range, with formatted strings built from stored amounts,
 * times and the farm configuration. Most string properties are computed on read and have empty
 * setters, so assigning them does nothing. CompleteTotal adds Total and TotalBonus, and
 * VarianceString compares that sum with CalculatedPay.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Configuration.Data;

namespace ValreTra.FarmManager.Picking.Entities
{
	public class Payslip
	{
		/// <summary>
		/// Both lists start empty and have private setters, so callers fill them by adding items
		/// rather than replacing them.
		/// </summary>
		public Payslip()
		{
			Products = new List<PayslipProduct>();
			Time = new List<PayslipTime>();
		}

		public int Id { get; set; }
		public string Sticker { get; set; }
		public string Forename { get; set; }
		public string Surname { get; set; }
		public Guid PickerGuid { get; set; }
		public WorkTypeData WorkType { get; set; }

		public string WeightUnit
		{
			get { return FarmConfiguration.WeightUnit.ToString(); }
			set { }
		}

		private string priceUnit;

		public string PriceUnit
		{
			get
			{
				// The configured currency string is cached after the first read; an empty result
				// is not cached and is fetched again on the next read.
				if (!string.IsNullOrEmpty(priceUnit))
					return priceUnit;

				priceUnit = FarmConfiguration.Currency.ToCurrencyString();
				return priceUnit;
			}
			set { }
		}

		public string PickerName
		{
			get { return string.Format("{0} - {1} {2}", Sticker, Forename, Surname); }
			set { }
		}

		public DateTime FromDate { get; set; }

		public string FromDateString
		{
			get { return FromDate.ToShortDateString(); }
			set { }
		}

		public DateTime ToDate { get; set; }

		public string ToDateString
		{
			get { return ToDate.ToShortDateString(); }
			set { }
		}

		public List<PayslipProduct> Products { get; private set; }
		public List<PayslipTime> Time { get; private set; }

		public int TotalMinutes { get; set; }

		public string TimeString
		{
			get
			{
				var t = TimeSpan.FromMinutes(TotalMinutes);
				// Hours are truncated, not wrapped at a day, so 1,505 minutes print as 25:05, with
				// minutes padded to two digits.
				return string.Format("{0}:{1:00}", Math.Truncate(t.TotalHours), t.Minutes);
			}
			set { }
		}

		public decimal Total { get; set; }

		public string TotalString
		{
			get { return Total.ToCurrencyString(); }
			set { }
		}

		public decimal TotalWeight { get; set; }
		public decimal TotalBonusWeight { get; set; }
		public decimal CompleteTotalWeight { get; set; }

		public decimal TotalBonus { get; set; }

		public string TotalBonusString
		{
			get { return TotalBonus.ToCurrencyString(); }
			set { }
		}

		public decimal CompleteTotal
		{
			get { return Total + TotalBonus; }
			set { }
		}

		public string CompleteTotalString
		{
			get { return CompleteTotal.ToCurrencyString(); }
			set { }
		}

		public int? OrdinaryMinutes { get; set; }
		
		public string OrdinaryMinutesString
		{
			get
			{
				// Null and zero both give an empty string, so a payslip with zero ordinary minutes
				// shows a blank rather than 0:00.
				if (!OrdinaryMinutes.HasValue || OrdinaryMinutes.Value == 0) return string.Empty;

				var t = TimeSpan.FromMinutes(OrdinaryMinutes.Value);
				return string.Format("{0}:{1:00}", Math.Truncate(t.TotalHours), t.Minutes);
			}
			set { }
		}
		
		public int? OvertimeMinutes { get; set; }
		
		public string OvertimeMinutesString
		{
			get
			{
				if (!OvertimeMinutes.HasValue || OvertimeMinutes.Value == 0) return string.Empty;

				var t = TimeSpan.FromMinutes(OvertimeMinutes.Value);
				return string.Format("{0}:{1:00}", Math.Truncate(t.TotalHours), t.Minutes);
			}
			set { }
		}

		public decimal? CalculatedPay { get; set; }

		public string CalculatedPayString
		{
			get
			{
				// Returns null, not an empty string, when there is no calculated pay or it is
				// zero.
				if (!CalculatedPay.HasValue || CalculatedPay.Value == 0)
					return null;

				return CalculatedPay.Value.ToPrintCurrencyString(2);
			}
			set { }
		}

		public string VarianceString
		{
			get
			{
				if (!CalculatedPay.HasValue || CalculatedPay.Value == 0)
					return null;

				// Positive when the payslip total exceeds the calculated pay; for example, a total
				// of 120 against 100 calculated gives 20.
				var delta = CompleteTotal - CalculatedPay.Value;
				return delta.ToPrintCurrencyString(2);
			}
			set { }
		}
	}
}
