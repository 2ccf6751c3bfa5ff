/*
 * Lists all work types and navigates to the detail screen. Start shows the view and asks it to
 * display. The view's Displayed event then loads the list through the dispatcher. A
 * WorkTypeUpdated event from the aggregator reloads the list on the UI thread. If no work types
 * come back, the controller goes straight to the create route. Choosing a row or adding a work
 * type also goes through Navigator routes.
 */
namespace ValreTra.FarmManager.Configuration.Controllers
{
    using System;

    using ValreTra.FarmManager.Configuration.Data;
    using ValreTra.FarmManager.Configuration.Events;
    using ValreTra.FarmManager.Configuration.Service;
    using ValreTra.FarmManager.Configuration.Views;
    using ValreTra.FarmManager.Infrastructure.Events;
    using ValreTra.FarmManager.Infrastructure.ServiceLayer;
    using ValreTra.FarmManager.UI;

    public class WorkTypesOverviewController : Controller<IWorkTypesOverviewView>
    {
        private readonly IRequestDispatcher dispatcher;

        private readonly IEventAggregator aggregator;

        public WorkTypesOverviewController(IRequestDispatcher dispatcher, IEventAggregator aggregator)
        {
            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }

            this.dispatcher = dispatcher;
            this.aggregator = aggregator;
        }

        public void Start()
        {
            this.View.Show();
            this.View.Display();
        }

        private void Displayed()
        {
            this.dispatcher.Execute<GetWorkTypesRequest, GetWorkTypesResponse>(new GetWorkTypesRequest(),
                (req, res, e) =>
                    {
                        if (this.IsViewAssigned && e == null)
                        {
                            this.View.Show(res.WorkTypes);
                            // With a null or empty result, the user is sent to the create form
                            // instead of an empty list.
                            if (res.WorkTypes == null || res.WorkTypes.Count == 0)
                            {
                                AddWorkType();
                            }
                        }
                    });
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();
            this.View.Displayed += this.Displayed;
            this.View.LoadWorkTypeDetails += LoadWorktypeDetails;
            this.View.AddWorkType += AddWorkType;
            // The subscription marshals the reload onto the UI thread, where the view is updated;
            // it is removed in BeforeViewDestroy.
            this.aggregator.Subscribe<WorkTypeUpdated>(this.Updated, ThreadOption.UIThread);
        }

        private void Updated(WorkTypeUpdated e)
        {
            this.Displayed();
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();
            this.View.LoadWorkTypeDetails -= LoadWorktypeDetails;
            this.View.AddWorkType -= AddWorkType;
            this.View.Displayed -= this.Displayed;
            this.aggregator.Unsubscribe<WorkTypeUpdated>(this.Updated);
        }

        /// <summary>
        /// This is static because it only calls Navigator and uses no instance state.
        /// </summary>
        private static void AddWorkType()
        {
            Navigator.Go(@"Configuration/WorkTypeDetail/Create/");
        }

        private static void LoadWorktypeDetails(WorkTypeData worktype)
        {
            // The route carries the selected work type's Guid as its last segment.
            Navigator.Go(@"Configuration/WorkTypeDetail/Start/" + worktype.Guid.ToString());
        }
    }
}
