/*
 * Gives the date range for pay record generation; both bounds are set once in the constructor. The
 * period handler passes date-only values.
 */
using System;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Picking.Service
{
		public class GeneratePayRecordsRequest : Request
		{
				public DateTime FromDate { get; private set; }

				public DateTime ToDate { get; private set; }

				public GeneratePayRecordsRequest(DateTime fromDate, DateTime toDate) 
				{
						FromDate = fromDate;
						ToDate = toDate;
				}
		}
}
