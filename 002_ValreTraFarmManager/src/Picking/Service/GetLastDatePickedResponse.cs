/*
 * Holds the date chosen by GetLastDatePickedRequestHandler.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using System;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetLastDatePickedResponse : Response
    {
        public DateTime Date { get; set; }
    }
}
