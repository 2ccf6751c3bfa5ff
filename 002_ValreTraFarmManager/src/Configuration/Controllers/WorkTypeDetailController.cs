/*
 * Drives the work type detail view. Start loads an existing work type by id, with its bonuses and
 * breaks, through the request dispatcher. Create fills the view with a blank work type and empty
 * bonus and break lists. Both show the view at once and fill it again in the dispatcher callback,
 * passing only hourly work types as the last argument. The view's save and delete events are wired
 * after the view is created and unwired before it is destroyed. Each handler forwards the edited
 * item as a request.
 */
namespace ValreTra.FarmManager.Configuration.Controllers
{
    using System;
    using System.Linq;

    using ValreTra.FarmManager.Configuration.Data;
    using ValreTra.FarmManager.Configuration.Entities;
    using ValreTra.FarmManager.Configuration.Service;
    using ValreTra.FarmManager.Configuration.Views;
    using ValreTra.FarmManager.Infrastructure.ServiceLayer;
    using ValreTra.FarmManager.UI;

    public class WorkTypeDetailController : Controller<IWorkTypeDetailView>
    {
        private readonly IRequestDispatcher dispatcher;

        public WorkTypeDetailController(IRequestDispatcher dispatcher)
        {
            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }

            this.dispatcher = dispatcher;
        }

        public void Start(Guid id)
        {
            this.View.Show();
            this.dispatcher.Execute<LoadWorkTypeRequest, LoadWorkTypeResponse>(new LoadWorkTypeRequest(id),
                (req, res, e) =>
                    {
                        // The callback does nothing if the view has been released or the request
                        // reported an error, so on failure the view stays as the plain Show() left
                        // it.
                        if (this.IsViewAssigned && e == null)
                        {
                            // Only work types whose Type is Hour are passed; a list of three with
                            // one hourly type becomes a one-element list.
                            this.View.Show(res.WorkType, res.Bonus, res.Break, res.WorkTypes.Where(wkt => wkt.Type == WorkTypeType.Hour).ToList());
                        }
                    });
        }

        public void Create()
        {
            this.View.Show();
            this.dispatcher.Execute<GetWorkTypesRequest, GetWorkTypesResponse>(new GetWorkTypesRequest(),
                (req, res, e) =>
                {
                    if (this.IsViewAssigned && e == null)
                    {
                        // A new item has no bonuses or breaks yet, so empty lists are passed,
                        // together with a default WorkTypeData.
                        this.View.Show(new WorkTypeData(),new System.Collections.Generic.List<IWorkTypeBonus>(),new System.Collections.Generic.List<WorkTypeBreakData>(), res.WorkTypes.Where(wkt => wkt.Type == WorkTypeType.Hour).ToList());
                    }
                });
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();
            // These handlers are removed in BeforeViewDestroy, so a destroyed view no longer sends
            // requests through this controller.
            this.View.SaveBonus += this.SaveBonus;
            this.View.SaveBreak += this.SaveBreak;
            this.View.SaveWorkType += this.SaveWorkType;
            this.View.DeleteBonus += this.DeleteBonus;
            this.View.DeleteBreak += this.DeleteBreak;
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();
            this.View.SaveBonus -= this.SaveBonus;
            this.View.SaveBreak -= this.SaveBreak;
            this.View.SaveWorkType -= this.SaveWorkType;
            this.View.DeleteBonus -= this.DeleteBonus;
            this.View.DeleteBreak -= this.DeleteBreak;
        }

        /// <summary>
        /// The save and delete callbacks below are empty, so neither the result nor an error
        /// reaches the view.
        /// </summary>
        private void SaveWorkType(WorkTypeData obj)
        {
            this.dispatcher.Execute<SaveWorkTypeRequest, SaveWorkTypeResponse>(new SaveWorkTypeRequest(obj),
                (req, res, e) => { });
        }

        private void SaveBreak(WorkTypeBreakData obj)
        {
            this.dispatcher.Execute<SaveWorkTypeBreakRequest, SaveWorkTypeBreakResponse>(new SaveWorkTypeBreakRequest(obj),
                (req, res, e) => { });
        }

        private void SaveBonus(IWorkTypeBonus obj)
        {
            this.dispatcher.Execute<SaveWorkTypeBonusRequest, SaveWorkTypeBonusResponse>(new SaveWorkTypeBonusRequest(obj), (req, res, e) => { });
        }

        private void DeleteBreak(WorkTypeBreakData obj)
        {
            this.dispatcher.Execute<DeleteWorkTypeBreakRequest, DeleteWorkTypeBreakResponse>(new DeleteWorkTypeBreakRequest(obj),
                (req, res, e) => { });
        }

        private void DeleteBonus(IWorkTypeBonus obj)
        {
            this.dispatcher.Execute<DeleteWorkTypeBonusRequest, DeleteWorkTypeBonusResponse>(new DeleteWorkTypeBonusRequest(obj), (req, res, e) => { });
        }
    }
}
