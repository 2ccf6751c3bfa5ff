using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Planning.Data;
using ValreTra.FarmManager.Planning.Service;
using ValreTra.FarmManager.Planning.Views;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Planning.Controllers
{
    /// <summary>
    /// Opens a crop plan, or a new one, in the editor and saves it with its detail lines.
    /// </summary>
    public class CropPlanEditorController : Controller<ICropPlanEditorView>
    {
        private readonly IRequestDispatcher dispatcher;
        private readonly IEventAggregator aggregator;

        public CropPlanEditorController(IRequestDispatcher dispatcher, IEventAggregator aggregator)
        {
            if (dispatcher == null)
                throw new ArgumentNullException("dispatcher");

            this.dispatcher = dispatcher;
            this.aggregator = aggregator;
        }

        public void Add()
        {
            View.ShowForAdd();
        }

        public void Start(Guid id)
        {
            // The view is made here, so it is there when the plan arrives.
            View.Show();
            dispatcher.Execute<GetCropPlanRequest, GetCropPlanResponse>(new GetCropPlanRequest(id), (req, res, ex) =>
            {
                if (!IsViewAssigned || ex != null)
                    return;

                View.Show(res.CropPlan);
            });
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();
            View.SavePlan = SavePlan;
            View.DeletePlan = DeletePlan;
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();
            View.SavePlan = null;
            View.DeletePlan = null;
        }

        /// <summary>
        /// The plan carries its detail lines; the lines left over from the stored plan are deleted.
        /// </summary>
        private void SavePlan(CropPlan plan, List<CropPlanDetail> detailsToDelete)
        {
            dispatcher.Execute<SaveCropPlanRequest, SaveCropPlanResponse>(new SaveCropPlanRequest(plan, detailsToDelete), (req, res, ex) =>
            {
                if (ex == null)
                    aggregator.Publish(new CropPlanUpdated());
            });
        }

        private void DeletePlan(CropPlan plan)
        {
            // A plan never saved has nothing to delete.
            if (plan.Guid == Guid.Empty)
                return;

            plan.IsActive = false;
            dispatcher.Execute<SaveCropPlanRequest, SaveCropPlanResponse>(new SaveCropPlanRequest(plan, null), (req, res, ex) =>
            {
                if (ex == null)
                    aggregator.Publish(new CropPlanUpdated());
            });
        }
    }
}
