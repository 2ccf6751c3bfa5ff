/*
 * Returns the generated pay records, the period's dates as short date strings, and the picker
 * list.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Service
{
		public class GeneratePayPeriodResponse : Response
		{
				public String FromDate { get; set; }

				public String ToDate { get; set; }

				public List<PayRecordData> Records { get; private set; }

				public List<PickerData> Pickers { get; set; }

				public GeneratePayPeriodResponse(List<PayRecordData> wages, string fromDate, string toDate) 
				{
						this.Records = wages;
						FromDate = fromDate;
						ToDate = toDate;
				}

				/// <summary>
				/// The parameterless constructor starts with an empty record list, so Records is
				/// not null after it.
				/// </summary>
				public GeneratePayPeriodResponse()
				{
					this.Records = new List<PayRecordData>();
				}
		}
}
