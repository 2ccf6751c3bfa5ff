/*
 * Drives the crop plan list. Start shows the view and loads the active plans. The view's add, edit
 * and delete callbacks are wired after the view is created and cleared before it is destroyed. A
 * CropPlanUpdated event reloads the list; this controller publishes it after a delete, and the
 * editor publishes it after a save.
 */
using System;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Planning.Data;
using ValreTra.FarmManager.Planning.Service;
using ValreTra.FarmManager.Planning.Views;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Planning.Controllers
{
    /// <summary>
    /// Lists the active crop plans; adding and editing open the crop plan editor, and deleting
    /// marks the plan inactive so it drops out of the list.
    /// </summary>
    public class CropPlanSetupController : Controller<ICropPlanSetupView>
    {
        private readonly IRequestDispatcher dispatcher;
        private readonly IEventAggregator aggregator;

        /// <summary>
        /// Only the dispatcher is checked for null here.
        /// </summary>
        public CropPlanSetupController(IRequestDispatcher dispatcher, IEventAggregator aggregator)
        {
            if (dispatcher == null)
                throw new ArgumentNullException("dispatcher");

            this.dispatcher = dispatcher;
            this.aggregator = aggregator;
        }

        public void Start()
        {
            // The view is shown before the plans are requested, so the reply has a view to fill.
            View.Show();
            LoadPlans();
        }

        private void LoadPlans()
        {
            dispatcher.Execute<GetCropPlansRequest, GetCropPlansResponse>(new GetCropPlansRequest(), (req, res, ex) =>
            {
                // A reply that arrives after the view has gone, or that carries an error, leaves
                // the list unchanged.
                if (!IsViewAssigned || ex != null)
                    return;

                View.Show(res.Plans);
            });
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();
            View.AddPlan = AddPlan;
            View.EditPlan = EditPlan;
            View.DeletePlan = DeletePlan;
            // Paired with the Unsubscribe in BeforeViewDestroy, so a closed list no longer reloads
            // when plans change elsewhere.
            aggregator.Subscribe<CropPlanUpdated>(Updated, ThreadOption.UIThread);
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();
            // Clearing the callbacks stops a view being torn down from calling back into this
            // controller.
            View.AddPlan = null;
            View.EditPlan = null;
            View.DeletePlan = null;
            aggregator.Unsubscribe<CropPlanUpdated>(Updated);
        }

        private void Updated(CropPlanUpdated e)
        {
            LoadPlans();
        }

        private static void AddPlan()
        {
            Navigator.Go("Planning/CropPlanEditor/Add");
        }

        private static void EditPlan(CropPlan plan)
        {
            // The route ends in the plan's Guid, the id that CropPlanEditorController.Start takes.
            Navigator.Go("Planning/CropPlanEditor/Start/" + plan.Guid);
        }

        private void DeletePlan(CropPlan plan)
        {
            // Plans are never removed, since cycles keep their plan's Guid: an inactive plan is no
            // longer listed.
            plan.IsActive = false;
            // A null delete list removes no detail lines; only the plan's IsActive change is
            // saved.
            dispatcher.Execute<SaveCropPlanRequest, SaveCropPlanResponse>(new SaveCropPlanRequest(plan, null), (req, res, ex) =>
            {
                // Only a successful save publishes the event, which reaches Updated above and
                // reloads the list.
                if (ex == null)
                    aggregator.Publish(new CropPlanUpdated());
            });
        }
    }
}
