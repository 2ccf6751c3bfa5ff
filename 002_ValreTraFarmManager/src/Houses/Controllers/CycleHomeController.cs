/*
 * Lists house cycles and filters them in two stages. Criteria that change which cycles the service
 * returns (current cycles, date search, fill-date search, from and to dates) trigger a new
 * GetCyclesRequest. Selected houses and compost suppliers are applied in memory to the last loaded
 * list. Show navigates to the filter route and loads the sales-value password and hidden-columns
 * settings; cycles load once the hidden-columns response arrives. FilterCycles, HouseFilled and
 * CycleUpdated events then drive later reloads or refilters, and the subscriptions exist only
 * between AfterViewCreate and BeforeViewDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Houses.Views;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Json;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Houses.Controllers
{
    public class CycleHomeController : Controller<ICycleHomeView>
    {
        private readonly IRequestDispatcher dispatcher;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// isDateSearch, fromDate, toDate, currentCycles and isDateSearchFillDate hold the criteria
        /// sent with the last GetCyclesRequest. Filter(FilterCycles) compares incoming criteria
        /// against them to decide whether a reload is needed.
        /// </summary>
        private bool isDateSearch;
        private DateTime? fromDate;
        private DateTime? toDate;
        /// <summary>
        /// Last FilterCycles received. It is null until the first one arrives, and while it is null
        /// every loaded cycle is shown.
        /// </summary>
        private FilterCycles filter;
        /// <summary>
        /// Last list returned by the service, kept so the house and composter filters can be
        /// reapplied without a request; null until the first load.
        /// </summary>
        private List<HouseCycle> cycles;
        /// <summary>
        /// Starts true, so requests made before any filter arrives ask for current cycles.
        /// </summary>
        private bool currentCycles = true;
        private bool isDateSearchFillDate;

        public CycleHomeController(IRequestDispatcher dispatcher, IEventAggregator eventAggregator)
        {
            if (dispatcher == null)
                throw new ArgumentNullException("dispatcher");
            if (eventAggregator == null)
                throw new ArgumentNullException("eventAggregator");

            this.dispatcher = dispatcher;
            this.eventAggregator = eventAggregator;
        }

        public void Show()
        {
            Navigator.Go("Houses/CycleHomeFilter/Start");
            View.Show();

            // On an error the view's sales-value password is left unset. A blank or missing value
            // is replaced by a fixed fallback before it is passed to the view.
            dispatcher.Execute<GetSettingRequest, GetSettingResponse>(new GetSettingRequest("HouseCycles.SalesValue.Password"),
                (req, res, ex) =>
                    {
                        if (ex != null)
                            return;
                        var password = res.Value;
                        if (string.IsNullOrWhiteSpace(password))
                            password = "1";

                        if (IsViewAssigned)
                            View.SetSalesValuePassword(password);
                    });

            // The setting holds a JSON array of column names. LoadCycles runs after this response
            // whether or not the setting could be read, as long as the view is still assigned, so
            // any column setup is applied before the first list is requested.
            dispatcher.Execute<GetSettingRequest, GetSettingResponse>(new GetSettingRequest("HouseCycleHome.HiddenColumns"),
                                                                      (req, res, ex) =>
                                                                          {
                                                                              if (!IsViewAssigned)
                                                                                  return;
                                                                              if (ex == null &&
                                                                                  !string.IsNullOrWhiteSpace(
                                                                                      res.Value))
                                                                              {
                                                                                  View.SetHiddenColumns(
                                                                                      JsonSerialization.
                                                                                          Deserialize<
                                                                                              List<string>
                                                                                              >(res.
                                                                                                    Value));
                                                                              }
                                                                              LoadCycles();
                                                                          });            
        }

        /// <summary>
        /// Sends the stored criteria. On success it stores the new list and reapplies the current
        /// house and composter selection through Filter(); an error leaves the previous list in
        /// place.
        /// </summary>
        private void LoadCycles()
        {
            dispatcher.Execute<GetCyclesRequest, GetCyclesResponse>(new GetCyclesRequest
                                                                        {
                                                                            DateFilter = isDateSearch,
                                                                            DateFilterIsFillDate =
                                                                                isDateSearchFillDate,
                                                                            FromDate = fromDate,
                                                                            ToDate = toDate,
                                                                            CurrentCycles = currentCycles
                                                                        }, (req, res, ex) =>
                                                                               {
                                                                                   if (!IsViewAssigned || ex != null)
                                                                                       return;
                                                                                   cycles = res.Cycles;
                                                                                   Filter();
                                                                               });

        }

        /// <summary>
        /// Handler for FilterCycles events. Example: with the starting criteria (current cycles, no
        /// date search, no dates), a filter that only selects houses matches every stored
        /// criterion, so Filter() runs locally. Changing ToDate instead stores the new criteria and
        /// reloads, and the reload's callback then applies the house selection.
        /// </summary>
        private void Filter(FilterCycles filter)
        {
            this.filter = filter;
            
            //if search criteria has changed, get relevant cycles, else just filter
            if (currentCycles != filter.CurrentCycles || filter.DateSearch != isDateSearch || filter.FillDateSearch != isDateSearchFillDate ||
                filter.FromDate != fromDate || filter.ToDate != toDate)
            {
                // Criteria are stored before the request so that LoadCycles sends them and the
                // next comparison is made against them.
                this.isDateSearch = filter.DateSearch;
                this.isDateSearchFillDate = filter.FillDateSearch;
                this.fromDate = filter.FromDate;
                this.toDate = filter.ToDate;
                this.currentCycles = filter.CurrentCycles;
                LoadCycles();
            }
            else
            {
                Filter();
            }
        }

        /// <summary>
        /// Applies the in-memory part of the filter to the loaded list; does nothing until a list
        /// has been loaded.
        /// </summary>
        private void Filter()
        {
            if (cycles == null || !IsViewAssigned)
                return;

            if (filter == null)
            {
                View.Show(cycles);
            }
            else
            {
                IQueryable<HouseCycle> records = cycles.AsQueryable();
                // A null or empty house selection places no restriction on houses.
                if (filter.SelectedHouses != null && filter.SelectedHouses.Count > 0)
                {
                    // Keeps cycles whose HouseGuid matches any selected house.
                    records = records.Where(c => filter.SelectedHouses.Any(h => h.Guid == c.HouseGuid));
                }
                if (filter.SelectedComposters != null && filter.SelectedComposters.Count > 0)
                {
                    // Combines with the house condition as AND, and cycles without a compost
                    // supplier are dropped whenever composters are selected. Example: houses {A}
                    // and composters {X} keep a cycle in house A only if its supplier is X.
                    records =
                        records.Where(
                            c =>
                            filter.SelectedComposters.Any(
                                h => c.CompostSupplierGuid.HasValue && h.Guid == c.CompostSupplierGuid.Value));
                }

                View.Show(records.ToList());
            }
        }

        /// <summary>
        /// Subscriptions are made here and removed in BeforeViewDestroy with the same handlers, so
        /// events reach this controller only while it owns a view.
        /// </summary>
        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();

            View.ViewDetail = ViewCycleDetail;
            eventAggregator.Subscribe<FilterCycles>(Filter);
            eventAggregator.Subscribe<HouseFilled>(OnHouseFilled);
            eventAggregator.Subscribe<CycleUpdated>(OnCycleUpdated);
        }

        /// <summary>
        /// Reloads with the stored criteria so a saved or deleted cycle shows up in the list.
        /// </summary>
        private void OnCycleUpdated(CycleUpdated obj)
        {
            LoadCycles();
        }

        /// <summary>
        /// Reloads with the stored criteria after a house is filled.
        /// </summary>
        private void OnHouseFilled(HouseFilled obj)
        {
            LoadCycles();
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();

            View.ViewDetail = null;
            eventAggregator.Unsubscribe<FilterCycles>(Filter);
            eventAggregator.Unsubscribe<HouseFilled>(OnHouseFilled);
            eventAggregator.Unsubscribe<CycleUpdated>(OnCycleUpdated);
        }

        private void ViewCycleDetail(Data.HouseCycleData obj)
        {
        }

        public void FillHouse()
        {
        }
    }
}
