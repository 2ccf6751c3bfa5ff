/*
 * Carries a crop plan with its Details to insert or update, plus the details to delete; the
 * handler skips any of these whose Guid is empty. The SyncDirection override returns Up.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Planning.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Planning.Service
{
    public class SaveCropPlanRequest : Request
    {
        public CropPlan CropPlan { get; private set; }
        public List<CropPlanDetail> DetailsToDelete { get; private set; }

        public SaveCropPlanRequest(CropPlan cropPlan, List<CropPlanDetail> detailsToDelete)
        {
            CropPlan = cropPlan;
            DetailsToDelete = detailsToDelete;
        }

        public override SyncDirection? SyncDirection
        {
            get { return ValreTra.FarmManager.Sync.SyncDirection.Up; }
        }
    }
}
