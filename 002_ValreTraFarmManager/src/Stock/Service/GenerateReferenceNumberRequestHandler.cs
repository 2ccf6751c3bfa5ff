/*
 * Builds a per-device, per-day docket reference. A DocketReference row keyed by device identity
 * and today's date counts the references issued so far; the handler increments or creates it, then
 * reads a device-named setting for the prefix and formats prefix, year, day of year and counter
 * into one string.
 */
using System;
using System.Linq;
using ValreTra.FarmManager.Device;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Service
{
    public class GenerateReferenceNumberRequestHandler : DatabaseRequestHandler<GenerateReferenceNumberRequest, GenerateReferenceNumberResponse>
    {
        private readonly IDeviceInfo device;

        public GenerateReferenceNumberRequestHandler(IDatabase database, IDeviceInfo device)
            : base(database)
        {
            this.device = device;
        }

        public override GenerateReferenceNumberResponse Handle(GenerateReferenceNumberRequest request)
        {
            // Load DocketReference that has the matching deviceguid and date
            var counters = Database.Query<DocketReference>("SELECT * FROM DocketReference WHERE REF_DEV_GUID=? AND REF_DATE=?",
                device.UniqueIdentity, DateTime.Now.Date);

            int reference = 1;
            DocketReference doc;
            if (counters.Count > 0)
            {
                // Single throws if more than one counter row matches this device and day.
                doc = counters.Single();
                doc.Count = doc.Count + 1;
                reference = doc.Count;
                Database.Update(doc);
            }
            else
            {
                // The first reference of the day for this device starts the counter at 1.
                doc = new DocketReference { Guid = Guid.NewGuid(), Date = DateTime.Now.Date, Count = 1, DeviceGuid = device.UniqueIdentity};
                Database.Insert(doc);
            }
            // Get SetReference

            var docketPrefix = "";
            var setting =
                Database.Query<ValreTra.FarmManager.Shell.Data.SettingData>("SELECT * FROM Setting where SET_KEY=? ", device.Name + ";DOCKET")
                    .FirstOrDefault();

            if (setting != null)
            {
                docketPrefix = setting.Value;
            }

            // Generate reference
            var response = new GenerateReferenceNumberResponse();
            // Example: prefix AB, day of year 45 and counter 7 give AB-yy04507, yy being the
            // two-digit year; a counter above 99 just takes more digits. A blank prefix yields an
            // empty string, yet the counter was still advanced.
            response.Reference = !string.IsNullOrWhiteSpace(docketPrefix) ? string.Format("{0}-{1:yy}{2:D3}{3:D2}", docketPrefix, DateTime.Now.Date, DateTime.Now.DayOfYear, reference) : "";
            return response;
        }
    }
}
