using System;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Planning.Service
{
    /// <summary>
    /// One house's estimate for one day as edited: the total per tonne, the flush and the
    /// estimates by grade; marked to sync up.
    /// </summary>
    public class SaveDailyEstimateRequest : Request
    {
        public HouseTotalData HouseTotal { get; private set; }

        public SaveDailyEstimateRequest(HouseTotalData houseTotal)
        {
            HouseTotal = houseTotal;
        }

        public override SyncDirection? SyncDirection
        {
            get { return ValreTra.FarmManager.Sync.SyncDirection.Up; }
        }
    }

    /// <summary>
    /// Empty result of saving a daily estimate.
    /// </summary>
    public class SaveDailyEstimateResponse : Response
    {
    }

    /// <summary>
    /// Writes the day's total and its grade estimates, and records each change for upward sync.
    /// </summary>
    public class SaveDailyEstimateRequestHandler : DatabaseRequestHandler<SaveDailyEstimateRequest, SaveDailyEstimateResponse>
    {
        private readonly IChangeTracker tracker;

        public SaveDailyEstimateRequestHandler(IDatabase database, IChangeTracker tracker) : base(database)
        {
            this.tracker = tracker;
            ReadOnly = false;
        }

        public override SaveDailyEstimateResponse Handle(SaveDailyEstimateRequest request)
        {
            var htl = request.HouseTotal;

            Database.Update(htl);

            var ch = new Change {TableName = "HouseTotal", ChangeType = ChangeType.Update, Priority = ChangePriority.Normal};
            ch.Changes.Add("HTL_GUID", htl.Guid);
            ch.Changes.Add("HTL_FLUSH", htl.Flush);
            ch.Changes.Add("HTL_ESTIMATED_WEIGHT_PER_TONNE", htl.EstimatedWeightPerTonne);
            tracker.Track(ch);

            if (htl.Estimates == null)
                return new SaveDailyEstimateResponse();

            foreach (var estimate in htl.Estimates)
            {
                Database.Update(estimate);

                var ech = new Change {TableName = "HouseEstimate", ChangeType = ChangeType.Update, Priority = ChangePriority.Normal};
                ech.Changes.Add("HST_GUID", estimate.Guid);
                ech.Changes.Add("HST_WEIGHT_PER_TONNE", estimate.WeightPerTonne);
                tracker.Track(ech);
            }

            return new SaveDailyEstimateResponse();
        }
    }
}
