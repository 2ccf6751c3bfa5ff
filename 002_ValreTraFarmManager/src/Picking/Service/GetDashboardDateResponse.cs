/*
 * Holds the date chosen by GetDashboardDateRequestHandler.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using System;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetDashboardDateResponse : Response
    {
        public DateTime Date { get; set; }
    }
}
