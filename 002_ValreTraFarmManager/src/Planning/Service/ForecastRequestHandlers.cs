/*
 * Two request types that each carry a date range, one for the forecast and one for the customer
 * forecast; nothing here checks that FromDate comes before ToDate.
 */
using System;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Planning.Data;


namespace ValreTra.FarmManager.Planning.Service {
	public class GetForecastRequest : Request {
	
		public DateTime FromDate {
			get; set;
		}

		public DateTime ToDate {
			get; set;
		}
	}	
	
	public class GetCustomerForecastRequest : Request {
	
		public DateTime FromDate {
			get; set;
		}
		
		public DateTime ToDate {
			get; set;
		}
	}
	
}
