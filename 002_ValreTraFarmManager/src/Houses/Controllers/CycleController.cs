/*
 * Drives the cycle editing view. Start shows the view and remembers the optional cycle and house
 * identifiers. It then runs a chain of dispatcher requests: first the compost and casing supplier
 * lists, then the cycle types, and only then, when both identifiers are known, the details of one
 * cycle. Each step starts from the previous step's callback, so an error at any link is logged and
 * ends the chain. Saving and deleting go through delegates the view calls, handed over in
 * AfterViewCreate and cleared in BeforeViewDestroy. A save publishes CycleUpdated only when no
 * exception came back, while the delete callback publishes it directly.
 */
using System;
using System.Linq;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Houses.Views;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Houses.Controllers
{
    public class CycleController : Controller<ICycleView>
    {
        /// <summary>
        /// Sends every service request; each result comes back through a callback as request,
        /// response and exception.
        /// </summary>
        private readonly IRequestDispatcher dispatcher;
        /// <summary>
        /// Used only to publish CycleUpdated after a save or a delete.
        /// </summary>
        private readonly IEventAggregator aggregator;
        /// <summary>
        /// Set by Start only when a non-blank string is given, so a later Start with null keeps the
        /// value from an earlier call. LoadCycleTypes requests cycle details only when both this
        /// and houseGuid are set.
        /// </summary>
        private Guid? cycleGuid;
        /// <summary>
        /// Paired with cycleGuid; GetCycleDetailsRequest is sent with both values.
        /// </summary>
        private Guid? houseGuid;

        public CycleController(IRequestDispatcher dispatcher, IEventAggregator aggregator)
        {
            this.dispatcher = dispatcher;
            this.aggregator = aggregator;
        }

        /// <summary>
        /// Both arguments are optional strings. Guid.Parse throws a FormatException for non-blank
        /// text that is not a GUID, after the view is already shown and before any supplier request
        /// is sent. Example: a cycle string with a null house string gives a view with supplier and
        /// type lists but no cycle details.
        /// </summary>
        public void Start(string cycleGuid = null, string houseGuid = null)
        {
            View.Show();
            if (!string.IsNullOrWhiteSpace(cycleGuid))
                this.cycleGuid = Guid.Parse(cycleGuid);
            if (!string.IsNullOrWhiteSpace(houseGuid))
                this.houseGuid = Guid.Parse(houseGuid);
            // Starts the chain: LoadSuppliers calls LoadCycleTypes, which calls LoadCycle.
            LoadSuppliers();
        }

        /// <summary>
        /// Requests all suppliers once and splits them by SupplierType. A supplier whose type is
        /// neither Compost nor Peat appears in neither list.
        /// </summary>
        private void LoadSuppliers()
        {
            dispatcher.Execute<GetSuppliersRequest, GetSuppliersResponse>(new GetSuppliersRequest(), (req, res, ex) =>
                                                                        {
                                                                            // On an error the chain stops here, so cycle types
                                                                            // and cycle details are never requested.
                                                                            if (ex != null)
                                                                            {
                                                                                LogManager.Log<CycleController>(ex);
                                                                                return;
                                                                            }
                                                                            // Guards against a callback that runs after the view
                                                                            // was released; returning here also skips
                                                                            // LoadCycleTypes.
                                                                            if (!IsViewAssigned)
                                                                                return;
                                                                            View.CompostSuppliers =
                                                                                res.Suppliers.Where(
                                                                                    s =>
                                                                                    s.Type == SupplierType.Compost)
                                                                                    .ToList();
                                                                            // Peat suppliers fill the casing supplier list.
                                                                            View.CasingSuppliers =
                                                                                res.Suppliers.Where(
                                                                                    s => s.Type == SupplierType.Peat)
                                                                                    .ToList();
                                                                            // Started only after both supplier lists are set, so
                                                                            // cycle details never reach the view before its
                                                                            // supplier lists do.
                                                                            LoadCycleTypes();
                                                                        });
        }

        /// <summary>
        /// Passes the cycle types to the view, then loads one cycle's details only if Start parsed
        /// both identifiers.
        /// </summary>
        private void LoadCycleTypes()
        {
            dispatcher.Execute<GetCycleTypesRequest, GetCycleTypesResponse>(new GetCycleTypesRequest(), (req, res, ex) =>
                                                                                                {
                                                                                                    if (ex != null)
                                                                                                    {
                                                                                                        LogManager.Log<CycleController>(ex);
                                                                                                        return;
                                                                                                    }
                                                                                                    if (!IsViewAssigned)
                                                                                                        return;
                                                                                                    View.SetCycleTypes(
                                                                                                        res.Types);

                                                                                                    // Example: with cycleGuid set and houseGuid null,
                                                                                                    // the view gets its lists but no cycle details.
                                                                                                    if (cycleGuid.HasValue && houseGuid.HasValue)
                                                                                                        LoadCycle(
                                                                                                            houseGuid.
                                                                                                                Value,
                                                                                                            cycleGuid.
                                                                                                                Value);
                                                                                                });
        }

        /// <summary>
        /// Hands the view its save and delete delegates; BeforeViewDestroy clears them again.
        /// </summary>
        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();

            View.DoCycleUpdate = DoCycleUpdate;
            View.DeleteCycle = DeleteCycle;
        }

        /// <summary>
        /// Sends only the cycle's Guid and publishes CycleUpdated from the callback, so subscribers
        /// such as CycleHomeController reload their lists.
        /// </summary>
        private void DeleteCycle(Data.HouseCycleData cycle)
        {
            dispatcher.Execute<DeleteCycleRequest, DeleteCycleResponse>(new DeleteCycleRequest { Cycle = cycle.Guid },
                                                                        (req, res, ex) =>
                                                                        {
                                                                            aggregator.Publish(new CycleUpdated());
                                                                        });
        }

        /// <summary>
        /// Clears the delegates so the view no longer calls into this controller once it is
        /// released.
        /// </summary>
        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();
            View.DoCycleUpdate = null;
            View.DeleteCycle = null;
        }

        /// <summary>
        /// Sends the whole HouseCycleData. CycleUpdated is published only when no exception came
        /// back, so after an error nothing reloads and the exception is only logged.
        /// </summary>
        private void DoCycleUpdate(Data.HouseCycleData cycle)
        {
            dispatcher.Execute<UpdateCycleRequest, UpdateCycleResponse>(new UpdateCycleRequest { Cycle = cycle }, (req, res, ex) =>
                                                                                        {
                                                                                            if (ex != null)
                                                                                            {
                                                                                                LogManager.Log<CycleController>(ex);
                                                                                                return;
                                                                                            }
                                                                                            aggregator.Publish(new CycleUpdated());
                                                                                        });
        }

        /// <summary>
        /// Looks up one cycle by both its house Guid and its cycle Guid. A null response or null
        /// Cycle leaves the view unchanged; so does an error, which is logged.
        /// </summary>
        private void LoadCycle(Guid houseGuid, Guid cycleGuid)
        {
            dispatcher.Execute<GetCycleDetailsRequest, GetCycleDetailsResponse>(new GetCycleDetailsRequest
                                                                                    {
                                                                                        CycleGuid = cycleGuid,
                                                                                        HouseGuid = houseGuid
                                                                                    }, (req, res, ex) =>
                                                                                           {
                                                                                               if (ex != null)
                                                                                               {
                                                                                                   LogManager.Log<CycleController>(ex);
                                                                                                    // cann't get a cycle
                                                                                                   return;
                                                                                               }
                                                                                               if (res != null  && res.Cycle != null)
                                                                                               {
                                                                                                   SetCycleDetails(res.Cycle);
                                                                                               }
                                                                                           });
        }

        /// <summary>
        /// Checks IsViewAssigned here because LoadCycle's callback does not.
        /// </summary>
        private void SetCycleDetails(HouseCycleDetails cycleDetails)
        {
            if (!IsViewAssigned)
                return;
            View.ShowCycleDetails(cycleDetails);
        }
    }
}
