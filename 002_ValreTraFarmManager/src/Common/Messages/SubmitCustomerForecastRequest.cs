/*
 * A message for submitting a customer forecast over a date range. It carries customer and grower
 * details, comments, and a list of estimates, each giving a date, product type and decimal weight.
 * Nothing here creates the list, so it may be null.
 */
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Common.Messages
{
    public class SubmitCustomerForecastRequest 
    {
        public string CustomerReferece { get; set; }
        public string CustomerEmail { get; set; }

        public string Grower { get; set; }

        public DateTime FromDate { get; set; }

        public DateTime ToDate { get; set; }

        public DateTime CreatedDate { get; set; }

        public string Comments { get; set; }

        public List<EstimateType> Estimates { get; set; }
    }

	public class EstimateType
	{
		public DateTime Date { get; set; }

        public string ProductType { get; set; }

        public decimal Weight { get; set; }
	}
}
