/*
 * Carries the pay records to adjust, fixed at construction, and the empty response type returned
 * by the adjust handler.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Picking.Service
{
		public class AdjustPayRecordsRequest : Request
		{
				public List<PayRecordData> Records { get; private set; }

				public AdjustPayRecordsRequest(List<PayRecordData> records)
				{
						Records = records;
				}
		}

		public class AdjustPayRecordsResponse : Response
		{

		}
}
