/*
 * Asks for picking rates between Start and End for the chosen houses, with a Load8Weeks flag.
 * Every value is set once by the constructor, and the setters are private.
 */
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickingRatesRequest : Request
    {
        public DateTime Start { get; private set; }

        public DateTime End { get; private set; }

        public bool Load8Weeks { get; private set; }

        public List<HouseData> Houses { get; private set; }

        public GetPickingRatesRequest(DateTime start, DateTime end, bool load8Weeks, List<HouseData> selectedHouses)
        {
            this.Start = start;
            this.End = end;
            this.Load8Weeks = load8Weeks;
            // The caller's list is stored as is, so later changes the caller makes to it show
            // through this request.
            this.Houses = selectedHouses;
        }
    }
}
