/*
 * Saves a crop plan, its details and the detail deletions, and records each write as a Change for
 * the tracker. An empty plan Guid means a new plan, which gets a fresh Guid and the current user's
 * farm before insert; any other Guid is updated. The plan is written first so its Guid exists
 * before new details take it as CropPlanGuid, then the details are saved, then the deletions are
 * applied.
 */
using System;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Planning.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Planning.Service
{
    public class SaveCropPlanRequestHandler : DatabaseRequestHandler<SaveCropPlanRequest, SaveCropPlanResponse>
    {
        private readonly IUserService userService;
        private readonly IChangeTracker tracker;

        public SaveCropPlanRequestHandler(IDatabase database,IUserService userService, IChangeTracker tracker) : base(database)
        {
            this.userService = userService;
            this.tracker = tracker;

            ReadOnly = false;
        }

        public override SaveCropPlanResponse Handle(SaveCropPlanRequest request)
        {
            var cropPlan = request.CropPlan;
            var ch = new Change {TableName = "CropPlan", Priority = ChangePriority.Normal};

            // A new plan is detected only by an empty Guid, and FarmGuid is set from the user only
            // here, so an update keeps whatever FarmGuid the caller sent.
            if (cropPlan.Guid == Guid.Empty)
            {
                cropPlan.Guid = Guid.NewGuid();
                cropPlan.FarmGuid = userService.User.FarmGuid;

                Database.Insert(cropPlan);

                ch.ChangeType = ChangeType.Insert;
            }
            else
            {
                Database.Update(cropPlan);
                ch.ChangeType = ChangeType.Update;
            }

            // Every column is recorded for both inserts and updates, so the change carries the
            // whole row.
            ch.Changes.Add("CRP_GUID",cropPlan.Guid);
                ch.Changes.Add("CRP_FRM_GUID",cropPlan.FarmGuid);
                ch.Changes.Add("CRP_NAME",cropPlan.Name);
                ch.Changes.Add("CRP_IS_ACTIVE",cropPlan.IsActive);
                ch.Changes.Add("CRP_IS_DEFAULT",cropPlan.IsDefault);
                ch.Changes.Add("CRP_IS_WHITE",cropPlan.IsWhites);
                ch.Changes.Add("CRP_IS_CHESTNUT",cropPlan.IsChestnuts);
                ch.Changes.Add("CRP_UNIT",cropPlan.Unit);


            tracker.Track(ch);


            // A null Details list saves no detail rows; rows left out of the list are not deleted
            // here, only those in DetailsToDelete.
            if (cropPlan.Details !=null)
            {
                foreach (var cropPlanDetail in cropPlan.Details)
                {
                    SaveDetail(cropPlanDetail,cropPlan);
                }
            }

            if (request.DetailsToDelete != null)
            {
                foreach (var cropPlanDetail in request.DetailsToDelete)
                {
                    // Details with an empty Guid are skipped, since SaveDetail gives every row it
                    // inserts a new Guid.
                    if (cropPlanDetail.Guid == Guid.Empty) continue;

                    Database.Delete(cropPlanDetail);

                    DeleteDetail(cropPlanDetail);
                }
            }

            return new SaveCropPlanResponse();
        }

        /// <summary>
        /// Inserts or updates one detail by the same empty-Guid rule as the plan, then tracks a
        /// change that lists every column.
        /// </summary>
        private void SaveDetail(CropPlanDetail cpd, CropPlan cp)
        {
            var ch = new Change {TableName = "CropPlanDetail", Priority = ChangePriority.Normal};

            if (cpd.Guid == Guid.Empty)
            {
                cpd.Guid = Guid.NewGuid();
                // Only new details are linked to the plan; an existing detail is updated with the
                // CropPlanGuid it already carries.
                cpd.CropPlanGuid = cp.Guid ;

                Database.Insert(cpd);

                ch.ChangeType = ChangeType.Insert;
            }
            else
            {
                Database.Update(cpd);
                ch.ChangeType = ChangeType.Update;
            }

            ch.Changes.Add("CPD_GUID", cpd.Guid);
            ch.Changes.Add("CPD_CRP_GUID", cpd.CropPlanGuid);
            ch.Changes.Add("CPD_FLUSH", cpd.Flush);

            ch.Changes.Add("CPD_DAY_OF_CROP", cpd.DayOfCrop);
            ch.Changes.Add("CPD_YIELD", cpd.Yield);
            ch.Changes.Add("CPD_YIELD_WHITE_CUPS", cpd.WhiteCups);
            ch.Changes.Add("CPD_YIELD_WHITE_BUTTONS", cpd.WhiteButtons);
            ch.Changes.Add("CPD_YIELD_WHITE_FLATS", cpd.WhiteFlats);
            ch.Changes.Add("CPD_YIELD_WHITE_GRADE2", cpd.WhiteGrade2);
            ch.Changes.Add("CPD_YIELD_CHESTNUT_CUPS", cpd.ChestnutCups);
            ch.Changes.Add("CPD_YIELD_CHESTNUT_BUTTONS", cpd.ChestnutButtons);
            ch.Changes.Add("CPD_YIELD_CHESTNUT_FLATS", cpd.ChestnutFlats);
            ch.Changes.Add("CPD_YIELD_CHESTNUT_GRADE2", cpd.ChestnutGrade2);

            tracker.Track(ch);
        }

        /// <summary>
        /// Records a delete change that holds only the key, after the caller has deleted the row.
        /// </summary>
        private void DeleteDetail(CropPlanDetail detail)
        {
            var ch = new Change {TableName = "CropPlanDetail", Priority = ChangePriority.Normal};

            ch.ChangeType = ChangeType.Delete;
            ch.Changes.Add("CPD_GUID", detail.Guid);

            tracker.Track(ch);
        }
    }
}
