/*
 * Builds the forecast for a date range from two sources: house estimates summed into one weight
 * per date and category, and the stored customer forecasts with their contacts attached. The
 * estimates come from GetHouseEstimatesRequest, the contacts from GetContactsRequest, and the
 * customer rows from a direct query, all read-only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Planning.Data;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Service;

namespace ValreTra.FarmManager.Planning.Service
{
    public class GetForecastRequestHandler : DatabaseRequestHandler<GetForecastRequest, GetForecastResponse>
    {
        public GetForecastRequestHandler(IDatabase database)
            : base(database)
        {
            ReadOnly = true;
        }

        public override GetForecastResponse Handle(GetForecastRequest request)
        {
            var forecast = Execute<GetHouseEstimatesRequest, GetHouseEstimatesResponse>(new GetHouseEstimatesRequest
            {
                FromDate = request.FromDate,
                ToDate = request.ToDate
            }).Estimates;


            // Only Estimates are summed, not Actuals. Each estimate's weight is per tonne times
            // the cycle's compost weight (0 when unset), plus per metre times area. For example,
            // 25 per tonne on 20 tonnes plus 2 per metre on an area of 0 gives 500. The sum is
            // stored in the total's WeightPerTonne, where it is a whole weight.
            var totals = forecast.GroupBy(e => new { e.Date, e.Type })
                .Select(et => new HouseEstimate
                {
                    Date = et.Key.Date,
                    Type = et.Key.Type,
                    WeightPerTonne = et.Sum(e => e.WeightPerTonne * e.Cycle.CompostWeight.GetValueOrDefault(0)) +
                                     et.Sum(e => e.WeightPerMeter * (decimal)e.Cycle.Area)
                }).ToList();



            var customers =
                Execute<GetContactsRequest, GetContactsResponse>(new GetContactsRequest(null, true, true))
                .Contacts;

            // A later contact with the same Guid overwrites an earlier one instead of throwing.
            var contactLookup = new Dictionary<Guid, ContactData>();
            foreach (var c in customers)
            {
                contactLookup[c.Guid] = c;
            }

            // The range bounds use the date parts of the request dates and include both ends; a
            // row whose contact was not loaded keeps a null Contact.
            var contactForecasts = Database.Query<ContactForecast>("SELECT * FROM ContactForecast where CFO_DATE>= ? AND CFO_DATE <= ? ",
                forcast =>
                {
                    ContactData c;
                    if (contactLookup.TryGetValue(forcast.ContactGuid, out c))
                    {
                        forcast.Contact = c;
                    }
                }, request.FromDate.Date,request.ToDate.Date);

            return new GetForecastResponse
            {
                Totals = totals,
                ContactForecasts = contactForecasts
            };
        }
    }
}
