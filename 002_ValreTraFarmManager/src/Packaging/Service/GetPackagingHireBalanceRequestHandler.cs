/*
 * Builds, for one contact, the latest hire balance of each hired packaging type as of a cut-off
 * day. All packaging is loaded through the GetPackagingRequest handler and only the hired ones are
 * kept. One grouped query finds, for each packaging, the most recent hire date on or before the
 * cut-off. A second query per match then reads the closing balance recorded on that date.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.Common.Service;

namespace ValreTra.FarmManager.Packaging.Service
{
	public class GetPackagingHireBalanceResponse : Response
	{
        /// <summary>
        /// Gets or sets the balances.
        /// </summary>
        /// <value>The balances.</value>
        public List<PackagingHireData> Balances
        {
            get;
            set;
        }
    }

    public class GetPackagingHireBalanceRequestHandler : DatabaseRequestHandler<GetPackagingHireBalanceRequest, GetPackagingHireBalanceResponse>
    {
        public GetPackagingHireBalanceRequestHandler(IDatabase database)
            : base(database)
        {
            ReadOnly = true;
        }

        public override GetPackagingHireBalanceResponse Handle(GetPackagingHireBalanceRequest request)
        {
            // string.Equals is ordinal and case-sensitive, so only an IsHired of exactly "Y"
            // counts; null or "y" is dropped.
            var packaging = Execute<GetPackagingRequest, GetPackagingResponse>(new GetPackagingRequest()).Packaging.Where(p => string.Equals(p.IsHired, "Y"));

            // GROUP BY gives one row per packaging, so ToDictionary never meets a duplicate key.
            // Example: hires on day 1 and day 5 with a ToDate of day 3 yield day 1, because the
            // time part of ToDate is stripped first.
            var hires = Database.Query<PackagingHireData>("SELECT PAH_PAK_GUID, MAX(PAH_DATE) [PAH_DATE] FROM PackagingHire where PAH_CON_GUID=? AND PAH_DATE<=? GROUP BY PAH_PAK_GUID", request.Contact, request.ToDate.Date)
                                      .ToDictionary(p => p.PackagingGuid);

            var result = new List<PackagingHireData>();
            foreach (var pack in packaging)
            {
                PackagingHireData hire;

                // Every hired packaging gets a record, even one with no hire on or before the
                // cut-off; such records keep the default Date and BalanceClosing of a new
                // PackagingHireData.
                var record = new PackagingHireData();
                record.Packaging = pack;
                result.Add(record);

                if (hires.TryGetValue(pack.Guid, out hire))
                {
                    record.Date = hire.Date;
                    // When several records share that latest date, MAX picks the largest closing
                    // balance among them.
                    record.BalanceClosing = Database.ExecuteScalar<int>("SELECT MAX(PAH_BALANCE_CLOSING) FROM PackagingHire where PAH_CON_GUID=? AND PAH_PAK_GUID=? and PAH_DATE=?", request.Contact, hire.PackagingGuid, hire.Date.Date);
                   
                }
            }

            // Sorted newest date first, with ties ordered by packaging description.
            return new GetPackagingHireBalanceResponse()
			{
                Balances = result.OrderByDescending(b => b.Date).ThenBy(h => h.Packaging.Description).ToList()
            };
        }
    }
}
