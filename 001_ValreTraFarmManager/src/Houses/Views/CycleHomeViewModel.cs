/*
 * Shows house cycles as a grid whose flush columns display one chosen measure, and prints that
 * grid. Show(list) stores the cycles and a Guid lookup. RebuildGrid then turns each cycle into an
 * ExpandoObject row, filling its flushN and YieldCalculated cells through the static per-flush and
 * per-cycle resolver tables, which are keyed by the selected view option. Columns are built only
 * when ColumnCollection is empty, and hidden-column paths from SetHiddenColumns or the column
 * chooser are applied at that point. Picking a row navigates to its cycle and the selection clears
 * itself shortly after; picking a sale option may first require authentication.
 */
using ValreTra.FarmManager;
using ValreTra.FarmManager.Controls;
using ValreTra.FarmManager.Houses.Controllers;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Json;
using ValreTra.FarmManager.Printing;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.Shell.Views;
using ValreTra.FarmManager.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace ValreTra.FarmManager.Houses.Views
{
    public class CycleHomeViewModel : ValreTra.FarmManager.UI.ViewModelBase, ICycleHomeView
	{
	    /// <summary>
	    /// Publishes HouseFilled, and carries the Closing subscription made in Show and removed in
	    /// Close; the constructor rejects null for it.
	    /// </summary>
	    private readonly IEventAggregator aggregator;
	    /// <summary>
	    /// Sends the hidden-column setting update from the column chooser callback.
	    /// </summary>
	    private readonly IRequestDispatcher dispatcher;
	    /// <summary>
	    /// Expected to be one of the rows built by RebuildGrid, since SelectedCycle reads its Guid
	    /// dynamically.
	    /// </summary>
	    private object selectedCycle;
	    private CycleViewOption selectedViewOption;
		private bool showingSettings;
        /// <summary>
        /// Backing field for Cycles, replaced by a new view on every RebuildGrid.
        /// </summary>
        private ICollectionView cycles;
        /// <summary>
        /// Cycles passed to Show(list); null until then, which makes RebuildGrid and Print return
        /// early.
        /// </summary>
        private List<HouseCycle> cycleList;
        /// <summary>
        /// Maps each cycle's Guid to its cycle, so a selected row, which carries only the Guid, can
        /// be traced back to the HouseCycle.
        /// </summary>
        private Dictionary<Guid, HouseCycle> cycleLookup;
        /// <summary>
        /// Grid columns built in code; an empty collection is the signal for RebuildGrid to create
        /// the full column set.
        /// </summary>
        public ObservableCollection<GridViewDataColumn> ColumnCollection { get; private set; }
        public Action<HouseCycleData> ViewDetail { get; set; }
        /// <summary>
        /// Per-flush value for each view option, written into the row's flushN cells.
        /// </summary>
        private static readonly Dictionary<CycleViewOption, Func<FlushInfo, HouseCycle, object>> resolvers = new Dictionary<CycleViewOption, Func<FlushInfo, HouseCycle, object>>();
        /// <summary>
        /// Whole-cycle value for each view option, written into the row's YieldCalculated cell.
        /// </summary>
        private static readonly Dictionary<CycleViewOption, Func<HouseCycle, object>> totalResolvers = new Dictionary<CycleViewOption, Func<HouseCycle, object>>();
        /// <summary>
        /// DataMemberBinding paths of the columns the user hid; null means every column is visible.
        /// </summary>
        private List<String> hiddenColumns;

        /// <summary>
        /// Fills both resolver tables once for the type. Each of the fourteen options listed in
        /// ViewOptions gets an entry in both tables, which RebuildGrid relies on when it indexes
        /// them.
        /// </summary>
        static CycleHomeViewModel()
        {
            // Area and fill-weight ratios return 0 when the divisor is zero, because decimal
            // division by zero throws. Example: a flush of 500 kg over a FillArea of 200 gives
            // 2.5.
            resolvers[CycleViewOptions.YieldKgPerMeter] = new Func<FlushInfo, HouseCycle, object>((FlushInfo value, HouseCycle houseCycle) => houseCycle.FillArea != decimal.Zero ? value.Weight.ToKg() / houseCycle.FillArea : 0);
            resolvers[CycleViewOptions.YieldLbPerMeter] = new Func<FlushInfo, HouseCycle, object>((FlushInfo value, HouseCycle houseCycle) => houseCycle.FillArea != decimal.Zero ? value.Weight.ToLb() / houseCycle.FillArea : 0);
            resolvers[CycleViewOptions.YieldKgPerTonne] = new Func<FlushInfo, HouseCycle, object>((FlushInfo value, HouseCycle houseCycle) => houseCycle.FillWeight != decimal.Zero ? value.Weight.ToKg() / houseCycle.FillWeight : 0);
            resolvers[CycleViewOptions.YieldLbPerTonne] = new Func<FlushInfo, HouseCycle, object>((FlushInfo value, HouseCycle houseCycle) => houseCycle.FillWeight != decimal.Zero ? value.Weight.ToLb() / houseCycle.FillWeight : 0);
            resolvers[CycleViewOptions.YieldKg] = new Func<FlushInfo, HouseCycle, object>((FlushInfo value, HouseCycle houseCycle) => value.Weight.ToKg());
            resolvers[CycleViewOptions.YieldLb] = new Func<FlushInfo, HouseCycle, object>((FlushInfo value, HouseCycle houseCycle) => value.Weight.ToLb());
            // Per-weight and money values come straight from the flush; the per-meter and
            // per-tonne sale values receive the cycle's fill area or fill weight as their divisor.
            resolvers[CycleViewOptions.PickedPricePerWeightKg] = new Func<FlushInfo, HouseCycle, object>((fi, hc) => fi.PickingCostPerWeight.ToKg());
            resolvers[CycleViewOptions.PickedPricePerWeightLb] = new Func<FlushInfo, HouseCycle, object>((fi, hc) => fi.PickingCostPerWeight.ToLb());
            resolvers[CycleViewOptions.SalePricePerWeightKg] = new Func<FlushInfo, HouseCycle, object>((fi, hc) => fi.SaleValuePerWeightKg);
            resolvers[CycleViewOptions.SalePricePerWeightLb] = new Func<FlushInfo, HouseCycle, object>((fi, hc) => fi.SaleValuePerWeightLb);
            resolvers[CycleViewOptions.PickedPrice] = new Func<FlushInfo, HouseCycle, object>((fi, hc) => fi.PickingCost);
            resolvers[CycleViewOptions.SalePrice] = new Func<FlushInfo, HouseCycle, object>((fi, hc) => fi.SaleValue);
            resolvers[CycleViewOptions.SalePricePerMeter] = new Func<FlushInfo, HouseCycle, object>((fi, hc) => fi.SaleValuePerMeter(hc.FillArea));
            resolvers[CycleViewOptions.SalePricePerTonne] = new Func<FlushInfo, HouseCycle, object>((fi, hc) => fi.SaleValuePerTonne(hc.FillWeight));

            // Same measures as the per-flush table, but computed from the cycle's total Yield,
            // with the same zero-divisor guard.
            totalResolvers[CycleViewOptions.YieldKgPerMeter] = new Func<HouseCycle, object>((HouseCycle houseCycle) => houseCycle.FillArea != decimal.Zero ? houseCycle.Yield.ToKg() / houseCycle.FillArea : 0);
            totalResolvers[CycleViewOptions.YieldLbPerMeter] = new Func<HouseCycle, object>((HouseCycle houseCycle) => houseCycle.FillArea != decimal.Zero ? houseCycle.Yield.ToLb() / houseCycle.FillArea : 0);
            totalResolvers[CycleViewOptions.YieldKgPerTonne] = new Func<HouseCycle, object>((HouseCycle houseCycle) => houseCycle.FillWeight != decimal.Zero ? houseCycle.Yield.ToKg() / houseCycle.FillWeight : 0);
            totalResolvers[CycleViewOptions.YieldLbPerTonne] = new Func<HouseCycle, object>((HouseCycle houseCycle) => houseCycle.FillWeight != decimal.Zero ? houseCycle.Yield.ToLb() / houseCycle.FillWeight : 0);
            totalResolvers[CycleViewOptions.YieldLb] = new Func<HouseCycle, object>((HouseCycle houseCycle) => houseCycle.Yield.ToLb());
            totalResolvers[CycleViewOptions.YieldKg] = new Func<HouseCycle, object>((HouseCycle houseCycle) => houseCycle.Yield.ToKg());
            // Money totals are read from values HouseCycle already exposes.
            totalResolvers[CycleViewOptions.PickedPricePerWeightKg] = new Func<HouseCycle, object>((HouseCycle hc) => hc.PickingCostPerWeightKg);
            totalResolvers[CycleViewOptions.PickedPricePerWeightLb] = new Func<HouseCycle, object>((HouseCycle hc) => hc.PickingCostPerWeightLb);
            totalResolvers[CycleViewOptions.SalePricePerWeightKg] = new Func<HouseCycle, object>((HouseCycle hc) => hc.SaleValuePerWeightKg);
            totalResolvers[CycleViewOptions.SalePricePerWeightLb] = new Func<HouseCycle, object>((HouseCycle hc) => hc.SaleValuePerWeightLb);
            totalResolvers[CycleViewOptions.PickedPrice] = new Func<HouseCycle, object>((HouseCycle hc) => hc.PickingCost);
            totalResolvers[CycleViewOptions.SalePrice] = new Func<HouseCycle, object>((HouseCycle hc) => hc.SaleValue);
            totalResolvers[CycleViewOptions.SalePricePerMeter] = new Func<HouseCycle, object>((HouseCycle hc) => hc.SaleValuePerMeter);
            totalResolvers[CycleViewOptions.SalePricePerTonne] = new Func<HouseCycle, object>((HouseCycle hc) => hc.SaleValuePerTonne);
        }

        public CycleHomeViewModel(IEventAggregator aggregator, IRequestDispatcher dispatcher)
        {
            if (aggregator == null)
                throw new ArgumentNullException("aggregator");

            this.aggregator = aggregator;
            this.dispatcher = dispatcher;

            ColumnCollection = new ObservableCollection<GridViewDataColumn>();

            // The order of this list is the order in which the options are offered; each option
            // needs a key in both resolver tables.
            ViewOptions = new List<CycleViewOption>
                              {
                                  CycleViewOptions.YieldLb,
                                  CycleViewOptions.YieldKg,
                                  CycleViewOptions.YieldLbPerMeter,
                                  CycleViewOptions.YieldKgPerMeter,
                                  CycleViewOptions.YieldLbPerTonne,
                                  CycleViewOptions.YieldKgPerTonne,
                                  CycleViewOptions.PickedPricePerWeightLb,
                                  CycleViewOptions.PickedPricePerWeightKg,
                                  CycleViewOptions.PickedPrice,
                                  CycleViewOptions.SalePricePerWeightLb,
                                  CycleViewOptions.SalePricePerWeightKg,
                                  CycleViewOptions.SalePricePerTonne,
                                  CycleViewOptions.SalePricePerMeter,
                                  CycleViewOptions.SalePrice
                              };

            // Starts on per-tonne yield in the farm's weight unit. The setter's RebuildGrid
            // returns at once here because no cycles are loaded yet.
            SelectedViewOption = FarmConfiguration.WeightUnit == WeightUnit.Lb ? CycleViewOptions.YieldLbPerTonne : CycleViewOptions.YieldKgPerTonne;
        }

		/// <summary>
		/// Also forms the first part of the printed heading.
		/// </summary>
		public override string Title { get { return "House Cycles"; } }

		#region Show/Hide Column Chooser

		/// <summary>
		/// Notifies only on a real change. While it is true, ShowSettings will not open a second
		/// chooser.
		/// </summary>
		public bool ShowingSettings
		{
			get { return showingSettings; }
			set
			{
				if (value == showingSettings)
					return;

				showingSettings = value;
				NotifyOfPropertyChange("ShowingSettings");
			}
		}

	    public void ShowSettings()
		{
			if (ShowingSettings)
				return;

			ShowingSettings = true;

            // The copied list holds the same column objects as the grid, so the callback reads
            // each column's current IsVisible.
            var columns = ColumnCollection.ToList();

            var vm = new ColumnChooserViewModel(columns, (c) =>
                                                             {
                                                                 // The hidden list is rebuilt from scratch, recording
                                                                 // each invisible column by its binding path, which
                                                                 // is the same key SetVisibility looks up.
                                                                 hiddenColumns = new List<string>();
                                                                 columns.ForEach(col =>
                                                                     {
                                                                         if (!col.IsVisible)
                                                                             hiddenColumns.Add(((GridViewBoundColumnBase)col).DataMemberBinding.Path.Path);
                                                                   });
                                                                

                                                                 // The list is stored as JSON under this setting key;
                                                                 // the response and any error are ignored.
                                                                 var request = new UpdateSettingRequest("HouseCycleHome.HiddenColumns", JsonSerialization.Serialize(hiddenColumns));
                                                                 dispatcher.Execute<UpdateSettingRequest, UpdateSettingResponse>(request, (req, res, ex) => { });

                                                                 // Clearing the flag lets the chooser be opened
                                                                 // again.
                                                                 ShowingSettings = false;
                                                             });
		}

	    /// <summary>
	    /// A column is visible unless its binding path is in hiddenColumns. The cast holds for
	    /// every column created here, since each is a GridViewDataColumn.
	    /// </summary>
	    private void SetVisibility(GridViewDataColumn col)
	    {
	        col.IsVisible = hiddenColumns == null || !hiddenColumns.Contains(((GridViewBoundColumnBase)col).DataMemberBinding.Path.Path);
	    }

	    #endregion

		public override void Show()
		{
			base.Show();

            // shell comes from the base class; the content panel is reset before this view is
            // placed into it.
            shell.ResetContentPanel(true);
			shell.ShowInContentPanel(this, true);
			// A Closing event leads to Close, which removes this same subscription.
			aggregator.Subscribe<Closing>(FilterClosing);
		}

		public override void Close()
		{
			base.Close();
			aggregator.Unsubscribe<Closing>(FilterClosing);
		}

        private void FilterClosing(Closing closing)
        {
            Close();
        }

        /// <summary>
        /// The list must be non-null, and duplicate Guids make ToDictionary throw. Clearing the
        /// columns forces RebuildGrid to build them for this data.
        /// </summary>
        public void Show(List<HouseCycle> list)
        {
            cycleLookup = list.ToDictionary(h => h.Guid, h => h);
            cycleList = list;

            ColumnCollection.Clear();
            RebuildGrid();
        }

        /// <summary>
        /// Compared in SelectedViewOption: the values "1" and "2" send sale options through
        /// authentication, and any other value lets them through directly.
        /// </summary>
        private string salesValuePassword = "1";

        public void SetSalesValuePassword(string password)
        {
            salesValuePassword = password;
        }

        /// <summary>
        /// Takes effect at the next full column build, so call it before Show(list) or a
        /// view-option change.
        /// </summary>
        public void SetHiddenColumns(List<string> list)
        {
            hiddenColumns = list;
        }

        /// <summary>
        /// Has two modes. With ColumnCollection empty it builds every column and every row; with
        /// columns present it rebuilds only the rows. Every caller in this class clears the
        /// collection first, so the full build is the one that runs.
        /// </summary>
        private void RebuildGrid()
        {
            if (cycleList == null)
                return;

            var rebuild = ColumnCollection.Count == 0;

            if (rebuild)
            {
                ColumnCollection.Clear();

                // Fixed leading columns; each binding path names a key that is set on every row
                // below.
                ColumnCollection.Add(new GridViewDataColumn { Header = "Fill Date", DataMemberBinding = new Binding("FillDate") { StringFormat = "d" } });
                ColumnCollection.Add(new GridViewDataColumn { Header = "House", DataMemberBinding = new Binding("HouseName") });
                ColumnCollection.Add(new GridViewDataColumn { Header = "Compost Supplier", DataMemberBinding = new Binding("CompostSupplierName") });
                ColumnCollection.Add(new GridViewDataColumn { Header = "Compost Weight", DataMemberBinding = new Binding("FillWeight") { StringFormat = "0.##" } });
                ColumnCollection.Add(new GridViewDataColumn { Header = "m²", DataMemberBinding = new Binding("FillArea") { StringFormat = "0.#"}});

                ColumnCollection.Add(new GridViewDataColumn
                                          {
                                              Header = "Compost kg/m²",
                                              DataMemberBinding = new Binding("FillRate") { StringFormat = "0.#"},
                                              AggregateFunctions = 
                                                { new DecimalAverageFunction{SourceField = "FillRate", ResultFormatString="{0:N1}"} }
                                          });

                // The Moisture column appears only when at least one cycle has a positive
                // moisture.
                if (cycleList.Any(cycle => cycle.Moisture > 0))
                    ColumnCollection.Add(new GridViewDataColumn
                                              {
                                                  Header = "Compost Moisture",
                                                  DataMemberBinding = new Binding("Moisture") { StringFormat = "0.#"},
                                                  AggregateFunctions = 
                                                    { new DecimalAverageFunction{SourceField = "Moisture", ResultFormatString="{0:N1}"} }
                                              });
            }

            // Rows are ExpandoObjects so that flush cells can be added under computed names;
            // printing later reads them as dictionaries.
            var items = new List<dynamic>();

            // Highest flush Order that already has a column.
            var visibleFlushes = 0;
            // Indexing throws KeyNotFoundException for an option that is missing from either
            // table.
            var resolver = resolvers[selectedViewOption];
            var totalResolver = totalResolvers[selectedViewOption];
            foreach (var cycle in cycleList)
            {
                dynamic row = new ExpandoObject();

                row.FillDate = cycle.FillDate;
                // Guid is not shown as a column, but SelectedCycle reads it to find the
                // HouseCycle.
                row.Guid = cycle.Guid;
                row.HouseName = cycle.HouseName;
                row.CompostSupplierName = cycle.CompostSupplierName;
                row.FillWeight = cycle.FillWeight;
                row.FillArea = cycle.FillArea;
                row.FillRate = cycle.FillRate;
                row.YieldKg = cycle.Yield.ToKg();
                row.YieldLb = cycle.Yield.ToLb();
                // Whole-cycle value for the selected option; only some options give it a column
                // further down.
                row.YieldCalculated = totalResolver(cycle);

                row.EndDate = cycle.EndDate;
                // Zero or negative moisture becomes null, so the cell is blank rather than 0.
                row.Moisture = cycle.Moisture > 0 ? cycle.Moisture : (decimal?) null;

                row.FillRate = cycle.FillRate;

                // Seeds flush1 through flush14 with 0, so a cycle with fewer flushes still has
                // every key a flush column binds to; BindColumn indexes the row by path and would
                // fail on a missing key.
                for (int i = 1; i < 15; i++)
                    ((IDictionary<string, object>)row)["flush" + i] = 0;

                if (cycle.Flushes != null)
                {
                    foreach (var flush in cycle.Flushes)
                    {
                        ((IDictionary<string, object>)row)["flush" + flush.Order] = resolver(flush, cycle);

                        // A new column is added only when an Order exceeds every Order seen so
                        // far. Example: flushes met as 1, 2, 3, and later as 1 to 4, give columns
                        // Flush 1 to 3 and then Flush 4.
                        if (rebuild && flush.Order > visibleFlushes)
                        {
                            visibleFlushes = flush.Order;

                            ColumnCollection.Add(new GridViewDataColumn
                            {
                                Header = "Flush " + flush.Order,
                                DataMemberBinding = new Binding("flush" + flush.Order) { StringFormat = "0.###"},
                                AggregateFunctions = 
                            {
                                new DecimalAverageFunction{SourceField = "flush" + flush.Order, ResultFormatString="{0:N2}"}
                            },
                                IsGroupable = false,
                                IsFilterable = true,
                            });
                        }
                    }
                }

                items.Add(row);
            }

            // From here to the end of this block, the calculated column, the Total weight column
            // and End Date are added only during a full build.
            if (rebuild)
            {
            // Each branch matches a pair or a single option. The casts to IWeightViewOption rely
            // on those options carrying a weight unit, which becomes part of the header. YieldKg
            // and YieldLb match no branch, so they get no YieldCalculated column.
            if (selectedViewOption == CycleViewOptions.YieldLbPerMeter || selectedViewOption == CycleViewOptions.YieldKgPerMeter)
                ColumnCollection.Add(new GridViewDataColumn
                {
                    Header = string.Format("Total {0}/{1}", ((IWeightViewOption)selectedViewOption).WeightUnit, "m²"),
                    DataMemberBinding = new Binding("YieldCalculated") { StringFormat = "0.##" },
                    AggregateFunctions = { new DecimalAverageFunction { SourceField = "YieldCalculated", ResultFormatString = "{0:N2}" } }
                });
            else if (selectedViewOption == CycleViewOptions.YieldLbPerTonne || selectedViewOption == CycleViewOptions.YieldKgPerTonne)
                ColumnCollection.Add(new GridViewDataColumn
                {
                    Header = string.Format("Total {0}/{1}", ((IWeightViewOption)selectedViewOption).WeightUnit, "tonne"),
                    DataMemberBinding = new Binding("YieldCalculated") { StringFormat = "0.##" },
                    AggregateFunctions = { new DecimalAverageFunction { SourceField = "YieldCalculated", ResultFormatString = "{0:N2}" } }
                });
            else if (selectedViewOption == CycleViewOptions.PickedPricePerWeightLb || selectedViewOption == CycleViewOptions.PickedPricePerWeightKg)
                ColumnCollection.Add(new GridViewDataColumn
                {
                    Header = String.Format("{2} {0}/{1}", FarmConfiguration.Currency.ToCurrencyString(), ((IWeightViewOption)selectedViewOption).WeightUnit, "Picking"),
                    DataMemberBinding = new Binding("YieldCalculated") { StringFormat = "0.###" },
                    AggregateFunctions = { new DecimalAverageFunction { SourceField = "YieldCalculated", ResultFormatString = "{0:N2}" } }
                });
            else if (selectedViewOption == CycleViewOptions.SalePricePerWeightKg || selectedViewOption == CycleViewOptions.SalePricePerWeightLb)
                ColumnCollection.Add(new GridViewDataColumn
                {
                    Header = String.Format("{2} {0}/{1}", FarmConfiguration.Currency.ToCurrencyString(), ((IWeightViewOption)selectedViewOption).WeightUnit, "Sale"),
                    DataMemberBinding = new Binding("YieldCalculated") { StringFormat = "0.###" },
                    AggregateFunctions = { new DecimalAverageFunction { SourceField = "YieldCalculated", ResultFormatString = "{0:N2}" } }
                });
            else if (selectedViewOption == CycleViewOptions.PickedPrice || selectedViewOption == CycleViewOptions.SalePrice)
                ColumnCollection.Add(new GridViewDataColumn
                {
                    Header = String.Format("{1} {0}", FarmConfiguration.Currency.ToCurrencyString(), selectedViewOption == CycleViewOptions.PickedPrice ? "Picking" : "Sale"),
                    DataMemberBinding = new Binding("YieldCalculated") { StringFormat = "0.##" },
                    AggregateFunctions = { new DecimalAverageFunction { SourceField = "YieldCalculated", ResultFormatString = "{0:N2}" } }
                });
            else if (selectedViewOption == CycleViewOptions.SalePricePerMeter)
                ColumnCollection.Add(new GridViewDataColumn
                {
                    Header = String.Format("{1} {0}/m²", FarmConfiguration.Currency.ToCurrencyString(), "Sale"),
                    DataMemberBinding = new Binding("YieldCalculated") { StringFormat = "0.##" },
                    AggregateFunctions = { new DecimalAverageFunction { SourceField = "YieldCalculated", ResultFormatString = "{0:N2}" } }
                });
            else if (selectedViewOption == CycleViewOptions.SalePricePerTonne)
                ColumnCollection.Add(new GridViewDataColumn
                {
                    Header = String.Format("{1} {0}/tonne", FarmConfiguration.Currency.ToCurrencyString(), "Sale"),
                    DataMemberBinding = new Binding("YieldCalculated") { StringFormat = "0.##" },
                    AggregateFunctions = { new DecimalAverageFunction { SourceField = "YieldCalculated", ResultFormatString = "{0:N2}" } }
                });

            // Options that carry a weight unit show total yield in that unit; all others fall back
            // to the farm's configured unit.
            var weightViewOption = selectedViewOption as IWeightViewOption;

            if (weightViewOption != null)
            {
                ColumnCollection.Add(new GridViewDataColumn
                {
                    Header = String.Format("Total {0}", weightViewOption.WeightUnit),
                    DataMemberBinding = new Binding(weightViewOption.WeightUnit == WeightUnit.Kg ? "YieldKg" : "YieldLb") { StringFormat = "0.##" }
                });
            }
            else
            {
                ColumnCollection.Add(new GridViewDataColumn
                {
                    Header = String.Format("Total {0}", FarmConfiguration.WeightUnit),
                    DataMemberBinding = new Binding(FarmConfiguration.WeightUnit == WeightUnit.Kg ? "YieldKg" : "YieldLb") { StringFormat = "0.##" }
                });
            }

                // End Date is the last column added in a full build.
                ColumnCollection.Add(new GridViewDataColumn { Header = "End Date", DataMemberBinding = new Binding("EndDate") { StringFormat = "d" } });
            }

            // Visibility is applied only to freshly built columns, using the current
            // hiddenColumns.
            if (rebuild)
            {
                foreach (var col in ColumnCollection)
                {
                    SetVisibility(col);
                }
            }

            // The setter raises change notification, so the grid picks up the new view.
            Cycles = new QueryableCollectionView(items);
        }

        public ICollectionView Cycles
        {
            get { return cycles; }
            set
            {
                cycles = value;
                NotifyOfPropertyChange("Cycles");
            }
        }

        public object SelectedCycle
        {
            get { return selectedCycle; }
            // Setting a row navigates to its cycle.
            set
            {
                if (value != null)
                {
                    // The row's Guid must be in cycleLookup, which holds the cycles from the last
                    // Show(list).
                    SelectCycle(cycleLookup[((dynamic)value).Guid]);
                }

                if (value != selectedCycle)
                {
                    selectedCycle = value;
                    NotifyOfPropertyChange("SelectedCycle");

                    // After about 100 ms the selection is set back to null on the captured
                    // synchronization context. That call skips navigation and, being a change,
                    // notifies and schedules one more reset, which stops because null equals null.
                    // Once the selection is cleared, picking the same row again navigates again.
                    Task.Factory.StartNew(() => Thread.Sleep(100)).ContinueWith<object>(t =>
                    {
                        SelectedCycle = null;
                        return null;
                    },
                                                                                TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
        }

        public List<CycleViewOption> ViewOptions { get; set; }

        public CycleViewOption SelectedViewOption
		{
			get { return selectedViewOption; }
		    set
		    {
		        if (Equals(value, selectedViewOption)) 
                    return;

                var oldVal = selectedViewOption;

		        selectedViewOption = value;
		        NotifyOfPropertyChange("SelectedViewOption");
		        
                // The prompt appears only when moving from a non-sale option to one of these five
                // sale options. Moving between them does not prompt again. The new option is
                // already stored and announced before the check, but the grid is rebuilt only
                // after it passes.
                if (oldVal != CycleViewOptions.SalePricePerWeightKg && oldVal != CycleViewOptions.SalePricePerWeightLb && oldVal != CycleViewOptions.SalePrice
                    && oldVal != CycleViewOptions.SalePricePerMeter && oldVal != CycleViewOptions.SalePricePerTonne
                    && (selectedViewOption == CycleViewOptions.SalePricePerWeightKg
                    || selectedViewOption == CycleViewOptions.SalePricePerWeightLb
                    || selectedViewOption == CycleViewOptions.SalePricePerMeter
                    || selectedViewOption == CycleViewOptions.SalePricePerTonne
                    || selectedViewOption == CycleViewOptions.SalePrice))
		        {
                    // On success the grid rebuilds with the sale option. On failure the previous
                    // option is set back through this setter; on that second pass the old value is
                    // a sale option, so the else branch rebuilds the grid without prompting.
                    if (salesValuePassword == "1" || salesValuePassword == "2")
                    {
                        var authenticateViewModel = new AuthenticateViewModel();
                        authenticateViewModel.ShowLevel1(b =>
                        {
                            if (b)
                            {
                                // Columns are cleared so RebuildGrid builds the full set for the
                                // new option.
                                ColumnCollection.Clear();
                                RebuildGrid();
                            }
                            else
                                SelectedViewOption = oldVal;
                        }, false);
                    }
                    else
                    {
			            ColumnCollection.Clear();
                        RebuildGrid();
                    }

		        }
                else
                {
                    ColumnCollection.Clear();
                    RebuildGrid();
                }
		    }
		}

        public void SelectCycle(HouseCycle cycle)
        {
            // The navigation route carries both the cycle's Guid and its house's Guid.
            Navigator.Go(string.Format("Houses/Cycle/Start?cycleGuid={0}&houseGuid={1}", cycle.Guid, cycle.HouseGuid));
        }

        public void FillHouse()
        {
            // Uses a dispatcher resolved from the service locator rather than the injected one;
            // when the fill completes, HouseFilled is published for listeners.
            var fillHouseViewModel = new FillHouseViewModel(ServiceLocator.Current.GetInstance<IRequestDispatcher>(), (c) =>
                                                                                                                          {
                                                                                                                              aggregator.Publish(new HouseFilled());
                                                                                                                          });

            fillHouseViewModel.Show();
        }

        public void Print()
        {
            // Nothing is printed before Show(list) has loaded cycles.
            if (cycleList == null)
                return;

            try
            {
                var fd = new FlowDocument {FontSize = 11};

                var paragraph = new Paragraph();
                // The first line of the document is the title followed by the selected option's
                // Name.
                paragraph.Inlines.Add(new Run(string.Format("{0} - {1}", Title, SelectedViewOption.Name)));
                fd.Blocks.Add(paragraph);

                DataTableToPrint(fd);

                var p = new PrintPreview();
                // Exceptions raised while building or showing the preview are logged and not
                // rethrown.
                p.Show(fd, PageOrientation.Landscape, true);
            }
            catch (Exception ex)
            {
                LogManager.Log<CycleHomeViewModel>(ex);
            }
        }

        /// <summary>
        /// Writes a header row of the visible column headers, then the data rows. The number of
        /// table columns is passed on so that group headings can span the full width.
        /// </summary>
        private void DataTableToPrint(FlowDocument doc)
        {
            var table = new Table();
            doc.Blocks.Add(table);
            table.CellSpacing = 0;

            var rowGroup = new TableRowGroup();
            table.RowGroups.Add(rowGroup);

            var row = new TableRow();
            rowGroup.Rows.Add(row);

            foreach (var col in ColumnCollection.Where(c => c.IsVisible))
            {
                table.Columns.Add(new TableColumn());
                row.Cells.Add(new TableCell(new Paragraph(new Run(((GridViewColumn)col).Header.ToString()))));
            }
            
            // Reads the current Cycles view, so its grouping and order carry into the printout.
            BuildRows(rowGroup, Cycles, table.Columns.Count);
        }

        /// <summary>
        /// Recursive: a group item writes a bold heading row spanning all columns and then its own
        /// items, so nested groups print as nested headings; any other item becomes a data row.
        /// </summary>
        private void BuildRows(TableRowGroup rowGroup, IEnumerable items, int columnCount)
        {
            foreach (var item in items)
            {
                if (item is AggregateFunctionsGroup)
                {
                    var aggregateFunctionsGroup = (AggregateFunctionsGroup) item;

                    var cyHeader                = new TableRow();
                    // A null group key prints as an empty heading.
                    cyHeader.Cells.Add(new TableCell(new Paragraph(new Run(((AggregateFunctionsGroup)item).Key != null ? ((AggregateFunctionsGroup)item).Key.ToString() : string.Empty))) { ColumnSpan = columnCount, FontWeight = FontWeights.Bold });
                    rowGroup.Rows.Add(cyHeader);

                    BuildRows(rowGroup, ((AggregateFunctionsGroup)item).Items, columnCount);
                }
                else
                {
                    // Rows built by RebuildGrid are ExpandoObjects, which implement this
                    // dictionary interface.
                    var cy = (IDictionary<string, object>)item;

                    var row = new TableRow();
                    rowGroup.Rows.Add(row);

                    // Cells use the same visible-column filter as the header, keeping each cell
                    // under its heading.
                    foreach (var col in ColumnCollection.Where(c => c.IsVisible))
                    {
                        BindColumn(col, cy, row);
                    }
                }
            }
        }

        /// <summary>
        /// Formats one cell the way its column's binding would. With a StringFormat, the value is
        /// tried as DateTime, decimal, double, int, then string, and the first that yields text
        /// wins. Example: decimal 2.456 with "0.##" gives "2.46", and a FillDate with "d" gives the
        /// short date.
        /// </summary>
        private static void BindColumn(GridViewDataColumn column, IDictionary<string, object> cy, TableRow row)
        {
            Binding binding = ((GridViewBoundColumnBase)column).DataMemberBinding;
            // The path must be a key of the row; RebuildGrid sets every bound path on each row.
            object value = cy[binding.Path.Path];

            if (!string.IsNullOrWhiteSpace(binding.StringFormat))
            {
                string formattedValue = string.Empty;
                var dt = value as DateTime?;

                // Format the value, if there is value binded to the cell
                if (dt != null)
                {
                    formattedValue = dt.Value.ToString(binding.StringFormat);
                }

                // An empty result from the previous attempt lets the next type be tried.
                if (String.IsNullOrEmpty(formattedValue))
                {
                    var dec = value as decimal?;
                    if (dec != null)
                    {
                        formattedValue = dec.Value.ToString(binding.StringFormat);
                    }
                }

                if (String.IsNullOrEmpty(formattedValue))
                {
                    var dbl = value as double?;
                    if (dbl != null)
                    {
                        formattedValue = dbl.Value.ToString(binding.StringFormat);
                    }
                }

                if (String.IsNullOrEmpty(formattedValue))
                {
                    var integ = value as int?;
                    if (integ != null)
                    {
                        formattedValue = integ.Value.ToString(binding.StringFormat);
                    }
                }

                if (string.IsNullOrEmpty(formattedValue))
                {
                    formattedValue = value as string;
                }

                row.Cells.Add(new TableCell(new Paragraph(new Run(formattedValue))));
                return;
            }
            
            // Without a format, the value's ToString is used, or empty text for null.
            row.Cells.Add(new TableCell(new Paragraph(new Run(value != null ? value.ToString() : string.Empty))));
        }
    }
}
