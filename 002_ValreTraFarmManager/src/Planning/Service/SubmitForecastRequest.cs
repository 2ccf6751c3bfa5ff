/*
 * Date range of forecasts to submit for the user's farm; the handler passes on the date parts, and
 * SyncDirection returns Up.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;
using System;

namespace ValreTra.FarmManager.Planning.Service
{
	public class SubmitForecastRequest : Request
	{
	    public DateTime FromDate { get; set; }
	    
        public DateTime ToDate { get; set; }

        public override SyncDirection? SyncDirection
        {
            get { return ValreTra.FarmManager.Sync.SyncDirection.Up; }
        }
    }
}
