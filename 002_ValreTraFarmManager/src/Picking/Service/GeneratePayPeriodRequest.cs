/*
 * Carries the pay period to generate; it is set once in the constructor and read by the generate
 * handler.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Service
{
		public class GeneratePayPeriodRequest : Request
		{
				public PayPeriodData PayPeriod { get; private set; }

				public GeneratePayPeriodRequest(PayPeriodData payPeriodData)
				{
						PayPeriod = payPeriodData;
				}
		}
}
