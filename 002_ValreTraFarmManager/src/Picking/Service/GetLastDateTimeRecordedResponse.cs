/*
 * Holds the date found by GetLastDateTimeRecordedRequestHandler.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using System;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetLastDateTimeRecordedResponse : Response
    {
        public DateTime Date { get; set; }
    }
}
