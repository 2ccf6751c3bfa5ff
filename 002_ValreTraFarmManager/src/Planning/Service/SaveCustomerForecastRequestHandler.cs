/*
 * Saves a customer forecast by looking for a ContactForecast row with the same date, contact and
 * category: it overwrites that row's weight if one is found, otherwise it inserts a new row. Each
 * path records a Change for the tracker; an update carries only the key and weight, an insert
 * carries every column.
 */
using System;
using System.Linq;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Planning.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Planning.Service
{
    public class SaveCustomerForecastRequestHandler : DatabaseRequestHandler<SaveCustomerForecastRequest, SaveCustomerForecastResponse>
    {
        private readonly IChangeTracker tracker;

        public SaveCustomerForecastRequestHandler(IDatabase database,IChangeTracker tracker)
            : base(database)
        {
            this.tracker = tracker;
            ReadOnly = false;
        }

        public override SaveCustomerForecastResponse Handle(SaveCustomerForecastRequest request)
        {
            // The date is compared as given, time included, unlike the forecast read, which uses
            // date parts; if several rows match, only the first one returned is changed.
            var cf = Database.Query<ContactForecast>("SELECT * FROM ContactForecast where CFO_DATE=? AND CFO_CON_GUID=? AND CFO_CATEGORY=? ",
               request.Date, request.Customer,request.Type).FirstOrDefault();

            if (cf != null)
            {                
                // Only the weight changes; contact, date and category are the lookup key and stay
                // as they are.
                cf.Weight = request.Weight;
                Database.Update(cf);

                var ch = new Change {TableName = "ContactForecast", ChangeType = ChangeType.Update, Priority = ChangePriority.Normal};

                ch.Changes.Add("CFO_GUID", cf.Guid);
                ch.Changes.Add("CFO_WEIGHT", cf.Weight);
                
                tracker.Track(ch);


            }
            else
            {
                // A zero weight is stored as a row with zero rather than removing anything.
                cf = new ContactForecast
                {
                    Guid = Guid.NewGuid(),
                    ContactGuid = request.Customer,
                    Date = request.Date,
                    Type = request.Type,
                    Weight = request.Weight
                };

                Database.Insert(cf);

                     var ch = new Change {TableName = "ContactForecast", ChangeType = ChangeType.Insert, Priority = ChangePriority.Normal};

                ch.Changes.Add("CFO_GUID", cf.Guid);
                ch.Changes.Add("CFO_CON_GUID", cf.ContactGuid);
                ch.Changes.Add("CFO_DATE", cf.Date);
                ch.Changes.Add("CFO_CATEGORY", cf.Type);
                ch.Changes.Add("CFO_WEIGHT", cf.Weight);
                
                tracker.Track(ch);

            }

            return new SaveCustomerForecastResponse();
        }
    }
}
