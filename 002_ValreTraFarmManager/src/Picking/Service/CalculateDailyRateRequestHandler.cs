/*
 * For each picker, works out days worked and a daily rate over the pay periods that lie fully
 * inside a date range. One grouped query sums days worked, actual pay and statutory value per
 * picker. Each result row becomes a DayRate keyed by the picker's GUID.
 */
using ValreTra.FarmManager.Caching;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValreTra.FarmManager.Picking.Service
{
		public class CalculateDailyRateRequest : Request
		{
			public CalculateDailyRateRequest(DateTime fromDate, DateTime toDate)
			{
				FromDate = fromDate;
				ToDate = toDate;
			}

			public DateTime FromDate { get; private set; }

			public DateTime ToDate { get; private set; }

		}

		public class DayRate
		{
			public Guid Employee { get; set; }
			public int Days { get; set; }
			public decimal TotalValue { get; set; }
			public decimal DailyRate { get; set; }
		}

		public class CalculateDailyRateResponse : Response
		{
			public CalculateDailyRateResponse(Dictionary<Guid, DayRate> rates)
			{
				this.Rates = rates;
			}

			public Dictionary<Guid, DayRate> Rates { get; private set; }
		}

		internal class CalculateDailyRateRequestHandler : DatabaseRequestHandler<CalculateDailyRateRequest, CalculateDailyRateResponse>
		{
			public CalculateDailyRateRequestHandler(IDatabase database)
				: base(database)
			{
				// The handler only reads, so it is marked read-only.
				this.ReadOnly = true;
			}

			public override CalculateDailyRateResponse Handle(CalculateDailyRateRequest request)
			{
				// A period counts only if it starts on or after FromDate and ends on or before
				// ToDate, so a period that straddles either bound is left out.
				var pr = Database.Query<PayRecordData>("SELECT PPR_PKR_GUID, sum(PPR_DAYS_WORKED) as PPR_DAYS_WORKED, sum(PPR_ACTUAL_PAY) as PPR_ACTUAL_PAY, SUM(PPR_STATUTORY_VALUE) as PPR_STATUTORY_VALUE FROM PayRecord " +
					" inner join PayPeriod on PPD_GUID  =PPR_PPD_GUID  " +
					" where PPD_START_DATE>=? and PPD_END_DATE <=? group by PPR_PKR_GUID ", request.FromDate.Date, request.ToDate.Date);
				var days = new Dictionary<Guid, DayRate>();
				foreach (var p in pr)
				{
					// TotalValue is actual pay less statutory value, with nulls counted as zero.
					// DailyRate divides that by days worked, or is 0 when days are missing or
					// zero. Example: pay 500, statutory 100 and 4 days give 400 and 100.
					days[p.PickerGuid] = new DayRate
					{
						Employee = p.PickerGuid,
						TotalValue = (p.ActualPay ?? 0) - (p.StatutoryValue ?? 0),
						Days = p.DaysWorked ?? 0,
						DailyRate = p.DaysWorked.GetValueOrDefault(0)>0 ? ((p.ActualPay ?? 0) - (p.StatutoryValue ?? 0)) / p.DaysWorked.GetValueOrDefault() : 0
					};
				}
				return new CalculateDailyRateResponse(days);
			}
		}

}
