/*
 * View model for a single house cycle screen. ShowCycleDetails loads a HouseCycleDetails into
 * editable summary fields, wraps each flush in a FlushInfo and fills the product totals grid. Each
 * summary edit raises a CanSave notice; CanSave compares the fields with the loaded
 * HouseCycleData, and Save copies them back and hands the cycle to the DoCycleUpdate callback.
 * Both view option selections lead to RefreshFlushDetails, which rebuilds the rows and columns of
 * every flush grid and of the totals grid through FlushToDataTable. The print methods build tables
 * from those same rows and columns. CompostSuppliers and CasingSuppliers must be set before
 * ShowCycleDetails runs, because it calls FirstOrDefault on them, and that throws on a null list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Printing;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.UI;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace ValreTra.FarmManager.Houses.Views
{
    public class CycleViewModel : ValreTra.FarmManager.UI.ViewModelBase, ICycleView, IView
    {
        /// <summary>
        /// Returns the fixed caption until ShowCycleDetails stores details. ShowCycleDetails then
        /// raises a Title notice so the shell reads the house name.
        /// </summary>
        public override string Title => details == null ? "House Cycle" : details.HouseName;

        #region Yield Report Product View Options
        /// <summary>
        /// Holds one FlushInfo per flush of the loaded cycle. The Area and CompostWeight setters
        /// push their values into every entry, so the per-flush ratios follow the summary panel.
        /// </summary>
        private readonly ObservableCollection<FlushInfo> flushes = new ObservableCollection<FlushInfo>();
        /// <summary>
        /// Holds the rows of the product totals grid. RefreshFlushDetails clears and refills it,
        /// and totalCollectionView wraps it for ProductTotals and for printing.
        /// </summary>
        private readonly ObservableCollection<object> totalItems = new ObservableCollection<object>();

        public List<CycleViewOption> ProductViewOptions
        {
            get => productViewOptions;
            set
            {
                if (Equals(value, productViewOptions))
                    return;
                productViewOptions = value;
                NotifyOfPropertyChange(() => ProductViewOptions);
            }
        }

        /// <summary>
        /// Switches between products and product categories. Each change rebuilds all grids,
        /// because RefreshFlushDetails picks its data source by comparing this option with
        /// CycleViewOptions.Products.
        /// </summary>
        public CycleViewOption SelectedProductViewOption
        {
            get => selectedProductViewOption;
            set
            {
                if (Equals(value, selectedProductViewOption))
                    return;
                selectedProductViewOption = value;
                NotifyOfPropertyChange(() => SelectedProductViewOption);
                RefreshFlushDetails();
            }
        }

        /// <summary>
        /// ShowCycleDetails sets this to true only when the loaded cycle has no flushes.
        /// </summary>
        public bool CanDelete
        {
            get => canDelete;
            set
            {
                if (value.Equals(canDelete))
                    return;
                canDelete = value;
                NotifyOfPropertyChange(() => CanDelete);
            }
        }

        /// <summary>
        /// Does nothing unless CanDelete is true and the user answers Yes. It then passes the cycle
        /// to DeleteCycle, if that callback is set, and closes the view in either case.
        /// </summary>
        public void Delete()
        {
            if (CanDelete && MessageBox.Show("Are you sure you want to delete this cycle?", "Delete",
                    MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                DeleteCycle?.Invoke(selectedCycle);
                Close();
            }
        }

        public Action<HouseCycleData> DeleteCycle { get; set; }

        /// <summary>
        /// The CycleTypes setter compares list references, so passing the same list instance again
        /// raises no notice.
        /// </summary>
        public void SetCycleTypes(List<string> types)
        {
            CycleTypes = types;
        }

        public bool CanUpdateFlushDates
        {
            get => canUpdateFlushDates;
            set
            {
                if (value.Equals(canUpdateFlushDates))
                    return;
                canUpdateFlushDates = value;
                NotifyOfPropertyChange(() => CanUpdateFlushDates);
            }
        }

        /// <summary>
        /// Passes the loaded cycle's guid into the navigation route, so ShowCycleDetails must have
        /// run first; with no details loaded this throws.
        /// </summary>
        public void UpdateFlushDates()
        {
            Navigator.Go("Picking/UpdateFlushDates/Start?cycleGuid={0}", details.Cycle.Guid);
        }

        #endregion Yield Report Product View Options

        #region Properties

        /// <summary>
        /// This setter and most of the summary setters below store without an equality check and
        /// raise both their own notice and CanSave, because CanSave is recomputed against the
        /// loaded cycle on every read.
        /// </summary>
        public DateTime? FillDate
        {
            get => fillDate;
            set
            {
                fillDate = value;
                NotifyOfPropertyChange("FillDate");
                NotifyOfPropertyChange("CanSave");
            }
        }

        public DateTime? BreakDate
        {
            get => breakDate;
            set
            {
                breakDate = value;
                NotifyOfPropertyChange("BreakDate");
                NotifyOfPropertyChange("CanSave");
            }
        }

        /// <summary>
        /// A set EndDate also becomes MaxDate. Clearing EndDate leaves MaxDate at its last value,
        /// which starts as the construction day's date.
        /// </summary>
        public DateTime? EndDate
        {
            get => endDate;
            set
            {
                endDate = value;
                NotifyOfPropertyChange("EndDate");
                NotifyOfPropertyChange("CanSave");
                if (endDate.HasValue)
                    MaxDate = endDate.Value;
            }
        }

        public DateTime MaxDate
        {
            get => maxDate;
            set
            {
                if (value.Equals(maxDate))
                    return;
                maxDate = value;
                NotifyOfPropertyChange(() => MaxDate);
            }
        }

        /// <summary>
        /// Also raises WeightPerArea, which is derived from area, and copies the value into every
        /// FlushInfo so their per-area ratios update too.
        /// </summary>
        public int? Area
        {
            get => area;
            set
            {
                area = value;
                NotifyOfPropertyChange("WeightPerArea");
                NotifyOfPropertyChange("Area");
                NotifyOfPropertyChange("CanSave");
                if (flushes != null)
                    foreach (var f in flushes)
                        f.Area = area;
            }
        }

        /// <summary>
        /// Also raises WeightPerCompost and copies the value into every FlushInfo, in the same way
        /// as Area.
        /// </summary>
        public decimal? CompostWeight
        {
            get => compostWeight;
            set
            {
                compostWeight = value;
                NotifyOfPropertyChange("WeightPerCompost");
                NotifyOfPropertyChange("CompostWeight");
                NotifyOfPropertyChange("CanSave");
                if (flushes != null)
                    foreach (var f in flushes)
                        f.CompostWeight = compostWeight;
            }
        }

        public SupplierData CompostSupplier
        {
            get => compostSupplier;
            set
            {
                compostSupplier = value;
                NotifyOfPropertyChange("CompostSupplier");
                NotifyOfPropertyChange("CanSave");
            }
        }

        public string Spawn
        {
            get => spawn;
            set
            {
                spawn = value;
                NotifyOfPropertyChange("Spawn");
                NotifyOfPropertyChange("CanSave");
            }
        }

        public bool HasSupplement
        {
            get => hasSupplement;
            set
            {
                hasSupplement = value;
                NotifyOfPropertyChange("HasSupplement");
                NotifyOfPropertyChange("CanSave");
            }
        }

        public SupplierData CasingSupplier
        {
            get => casingSupplier;
            set
            {
                casingSupplier = value;
                NotifyOfPropertyChange("CasingSupplier");
                NotifyOfPropertyChange("CanSave");
            }
        }

        public string Notes
        {
            get => notes;
            set
            {
                notes = value;
                NotifyOfPropertyChange("Notes");
                NotifyOfPropertyChange("CanSave");
            }
        }

        /// <summary>
        /// Raises only its own notice, but DetermineCanSave still compares Moisture with the loaded
        /// cycle.
        /// </summary>
        public decimal? Moisture
        {
            get => moisture;
            set
            {
                moisture = value;
                NotifyOfPropertyChange("Moisture");
            }
        }

        /// <summary>
        /// Stored in cropType. ShowCycleDetails loads it from the cycle, and DetermineCanSave
        /// compares it.
        /// </summary>
        public string Type
        {
            get => cropType;
            set
            {
                if (Equals(value, cropType))
                    return;
                cropType = value;
                NotifyOfPropertyChange(() => Type);
            }
        }

        public List<string> CycleTypes
        {
            get => cropTypes;
            set
            {
                if (Equals(value, cropTypes))
                    return;
                cropTypes = value;
                NotifyOfPropertyChange(() => CycleTypes);
            }
        }

        public List<CycleViewOption> ViewOptions
        {
            get => viewOptions;
            set
            {
                viewOptions = value;
                NotifyOfPropertyChange("ViewOptions");
            }
        }

        /// <summary>
        /// Compares references. A change rebuilds every flush grid and the totals grid for the new
        /// unit or measure.
        /// </summary>
        public CycleViewOption SelectedViewOption
        {
            get => selectedViewOption;

            set
            {
                if (value == selectedViewOption)
                    return;
                selectedViewOption = value;
                NotifyOfPropertyChange("SelectedViewOption");
                RefreshFlushDetails();
            }
        }

        /// <summary>
        /// ShowCycleDetails rebuilds the entries in place, so bindings keep this same collection
        /// instance.
        /// </summary>
        public ObservableCollection<FlushInfo> Flushes => flushes;

        public QueryableCollectionView ProductTotals => totalCollectionView;

        public decimal? TotalWeight
        {
            get => totalWeight;
            set
            {
                totalWeight = value;
                NotifyOfPropertyChange("TotalWeight");
                NotifyOfPropertyChange("CanSave");
            }
        }

        public string CycleTitle
        {
            get => cycleTitle;
            set
            {
                cycleTitle = value;
                NotifyOfPropertyChange("CycleTitle");
                NotifyOfPropertyChange("CanSave");
            }
        }


        /// <summary>
        /// Returns null while the total or the area is missing, or when the area is zero or
        /// negative. Example: totalWeight 1200 and area 100 give 12, formatted by ToWeightString
        /// with "/m²" appended. The setter discards any value.
        /// </summary>
        public string WeightPerArea
        {
            get
            {
                if (totalWeight == null || area == null || area.Value <= 0)
                    return null;
                return $"{(totalWeight.Value / area.Value).ToWeightString()}/m²";
            }
            set
            {
                // Ignore.
            }
        }

        /// <summary>
        /// Returns null unless both values are present and the compost weight is positive. Example:
        /// 1200 divided by 40 gives 30, shown with "/tonne".
        /// </summary>
        public string WeightPerCompost
        {
            get
            {
                if (totalWeight == null || compostWeight == null || compostWeight.Value <= 0)
                    return null;
                return $"{(totalWeight.Value / compostWeight.Value).ToWeightString()}/tonne";
            }
            set
            {
                // Ignore.
            }
        }

        /// <summary>
        /// Any exception thrown while comparing reads as false, so the save action becomes
        /// unavailable instead of the binding failing. The setter discards values.
        /// </summary>
        public bool CanSave
        {
            get
            {
                try
                {
                    return DetermineCanSave();
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set
            {
                // Ignored
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Writes the edited fields into the loaded HouseCycleData object itself, not a copy, and
        /// stores a missing area as 0. The cycle goes to DoCycleUpdate, then CanSave is raised so
        /// it is compared again against the updated cycle.
        /// </summary>
        public void Save()
        {
            var cycle = this.selectedCycle;
            if (cycle == null)
                return;
            cycle.Area = area == null ? 0 : area.Value;
            cycle.CompostWeight = compostWeight;
            cycle.FillDate = fillDate;
            cycle.BreakDate = breakDate;
            cycle.EndDate = endDate;
            cycle.CompostSupplier = CompostSupplier?.Guid;
            cycle.CasingSupplier = CasingSupplier?.Guid;
            cycle.Spawn = Spawn;
            cycle.Notes = notes;
            cycle.CompostHasSupplement = HasSupplement;
            cycle.Moisture = Moisture;
            cycle.Type = Type;
            OnDoCycleUpdate(cycle);
            NotifyOfPropertyChange("CanSave");
        }

        /// <summary>
        /// Set to today's date when the view model is created. A set EndDate replaces it.
        /// </summary>
        private DateTime maxDate = DateTime.Now.Date;

        public List<Tuple<string, string>> DailyYields
        {
            get => dailyFlushTotals;
            set
            {
                if (Equals(value, dailyFlushTotals))
                    return;
                dailyFlushTotals = value;
                NotifyOfPropertyChange(() => DailyYields);
            }
        }

        /// <summary>
        /// Each entry pairs a series name with its (date, value) points. ShowCycleDetails takes the
        /// list from cycleDetails.DailyTotals.
        /// </summary>
        public List<Tuple<string, List<Tuple<DateTime, double>>>> DailyYieldTotals
        {
            get => dailyTotals;
            set
            {
                if (Equals(value, dailyTotals))
                    return;
                dailyTotals = value;
                NotifyOfPropertyChange(() => DailyYieldTotals);
            }
        }

        /// <summary>
        /// Same shape as DailyYieldTotals, filled from cycleDetails.DailyProductTotals after an
        /// extra UI pump.
        /// </summary>
        public List<Tuple<string, List<Tuple<DateTime, double>>>> DailyProductTotals
        {
            get => dailyProductTotals;
            set
            {
                if (Equals(value, dailyProductTotals))
                    return;
                dailyProductTotals = value;
                NotifyOfPropertyChange(() => DailyProductTotals);
            }
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// The cycle being edited. Save writes into it, and DetermineCanSave compares the fields
        /// with it.
        /// </summary>
        private HouseCycleData selectedCycle;
        private List<SupplierData> casingSuppliers;
        private List<SupplierData> compostSuppliers;
        private List<string> cropTypes;
        private HouseCycleDetails details;
        /// <summary>
        /// Assigned once in the constructor over totalItems.
        /// </summary>
        private readonly QueryableCollectionView totalCollectionView;

        // Summary panel
        private decimal? totalWeight;
        private string cycleTitle;
        private DateTime? fillDate;
        private DateTime? endDate;
        private DateTime? breakDate;
        private int? area;
        private decimal? compostWeight;
        private SupplierData compostSupplier;
        private string spawn;
        private bool hasSupplement;
        private SupplierData casingSupplier;
        private string notes;
        private decimal? moisture;

        // Flush summary view
        private CycleViewOption selectedViewOption;
        private List<CycleViewOption> viewOptions;

        // Yield totals
        private List<Tuple<string, List<Tuple<DateTime, double>>>> dailyTotals;
        // Daily yields
        private List<Tuple<string, string>> dailyFlushTotals;
        // Daily product totals
        private List<Tuple<string, List<Tuple<DateTime, double>>>> dailyProductTotals;

        private bool canDelete;
        private bool canUpdateFlushDates;
        private CycleViewOption selectedProductViewOption;
        private List<CycleViewOption> productViewOptions;
        private List<GridViewDataColumn> columns;
        private string cropType;

        #endregion Fields

        /// <summary>
        /// Setting the two selections already calls RefreshFlushDetails. That call only clears
        /// totalItems and returns, because details is still null. The default yield view follows
        /// the farm's configured weight unit.
        /// </summary>
        public CycleViewModel()
        {
            ViewOptions = CycleViewOptions.Options;
            SelectedViewOption = FarmConfiguration.WeightUnit == WeightUnit.Kg
                ? CycleViewOptions.YieldKg
                : CycleViewOptions.YieldLb;

            ProductViewOptions = new List<CycleViewOption>
            {
                CycleViewOptions.Products,
                CycleViewOptions.ProductCategories
            };

            SelectedProductViewOption = CycleViewOptions.Products;
            totalCollectionView = new QueryableCollectionView(totalItems);

        }

        /// <summary>
        /// Asks the shell to show this view in the full panel before running the base Show logic.
        /// </summary>
        public override void Show()
        {
            shell.ShowInFullPanel(this, true);
            base.Show();
        }

        public void GoBack()
        {
            Close();
        }

        public List<SupplierData> CasingSuppliers
        {
            get => casingSuppliers;
            set
            {
                casingSuppliers = value;
                NotifyOfPropertyChange("CasingSuppliers");
            }
        }

        public List<SupplierData> CompostSuppliers
        {
            get => compostSuppliers;
            set
            {
                compostSuppliers = value;
                NotifyOfPropertyChange("CompostSuppliers");
            }
        }

        /// <summary>
        /// cycleDetails must not be null, because it is dereferenced at once. Setting each summary
        /// property raises its notices, and the flush list is rebuilt before the grids are
        /// refreshed, so RefreshFlushDetails sees the new flushes.
        /// </summary>
        public void ShowCycleDetails(HouseCycleDetails cycleDetails)
        {
            details = cycleDetails;
            selectedCycle = cycleDetails.Cycle;
            Type = cycleDetails.Cycle.Type;
            // Can't delete a cycle with flushes.
            CanDelete = details.Flushes == null || details.Flushes.Count == 0;
            // Can't update dates if there are no flushes.
            CanUpdateFlushDates = details.Flushes != null && details.Flushes.Count > 0;
            // Sums the flush weights; for example, flushes of 500 and 700 give 1200. A null flush
            // list gives 0.
            TotalWeight = details.Flushes?.Sum(f => f.Weight) ?? 0;
            Area = selectedCycle.Area;
            CompostWeight = selectedCycle.CompostWeight;
            FillDate = selectedCycle.FillDate;
            EndDate = selectedCycle.EndDate;
            BreakDate = selectedCycle.BreakDate;
            CycleTitle = selectedCycle.ToString();
            Notes = selectedCycle.Notes;
            Spawn = selectedCycle.Spawn;
            // Resolves the stored supplier guids against the loaded lists. An unknown guid leaves
            // the supplier null.
            CompostSupplier = CompostSuppliers.FirstOrDefault(s => s.Guid == selectedCycle.CompostSupplier);
            CasingSupplier = CasingSuppliers.FirstOrDefault(s => s.Guid == selectedCycle.CasingSupplier);
            HasSupplement = selectedCycle.CompostHasSupplement ?? false;
            Moisture = selectedCycle.Moisture;
            Type = selectedCycle.Type;
            // Update flush list.
            Flushes.Clear();
            // Each FlushInfo gets its rows later, from RefreshFlushDetails, not when it is
            // created.
            if (details != null && details.Flushes != null)
                foreach (var flush in details.Flushes)
                {
                    var info = new FlushInfo();
                    info.Flush = flush;
                    Flushes.Add(info);
                }
            RefreshFlushDetails();
            NotifyOfPropertyChange("Title");

            // Lets the dispatcher render the summary and grids before the chart series are
            // assigned, and again between the two chart assignments.
            this.AllowUIToUpdate();

            DailyYieldTotals = cycleDetails.DailyTotals;

            this.AllowUIToUpdate();

            DailyProductTotals = cycleDetails.DailyProductTotals;
        }

        /// <summary>
        /// Pushes a nested dispatcher frame on the current thread's dispatcher. It queues a
        /// Render-priority callback that ends the frame, so the dispatcher processes work queued at
        /// that priority or higher before PushFrame returns.
        /// </summary>
        private void AllowUIToUpdate()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Render, new DispatcherOperationCallback(delegate (object parameter)
            {
                frame.Continue = false;
                return null;
            }), null);
            Dispatcher.PushFrame(frame);
        }

        public Action<HouseCycleData> DoCycleUpdate { get; set; }

        /// <summary>
        /// Invokes DoCycleUpdate with selectedCycle, and only when the callback is set.
        /// </summary>
        private void OnDoCycleUpdate(HouseCycleData selected)
        {
            DoCycleUpdate?.Invoke(selectedCycle);
        }

        /// <summary>
        /// Rebuilds the totals grid and every flush grid for the current view option and the
        /// products/categories choice. It clears the totals first, so with no details loaded the
        /// grid is left empty.
        /// </summary>
        private void RefreshFlushDetails()
        {
            totalItems.Clear();
            var d = this.details;
            if (d == null)
                return;
            var vo = this.selectedViewOption;
            var prods = SelectedProductViewOption == CycleViewOptions.Products;
            try
            {


                // Re-sends Area and CompostWeight to each flush before it rebuilds, so the ratios
                // and rows use the current summary values.
                foreach (var f in Flushes)
                {
                    f.Area = Area;
                    f.CompostWeight = CompostWeight;
                    f.RefreshView(vo, prods);
                }
                List<GridViewDataColumn> columns;
                // FlushToDataTable returns the rows and hands back the matching columns. Products
                // use the product totals, and categories use the category totals. A missing total
                // weight or area is passed as 0.
                FlushToDataTable.ToDataTable(prods ? d.Products : d.Categories, prods ? d.PickerTotals : d.PickerCategoryTotals,
                    TotalWeight ?? 0, vo, false, Area.GetValueOrDefault(), out columns).ForEach(totalItems.Add);
                Columns = columns;
            }
            catch (Exception e)
            {
                // Logs the failure. totalItems may then hold only part of the rows, and Columns
                // keeps its previous value.
                LogManager.Log<CycleViewModel>(e);
            }
        }

        /// <summary>
        /// Compared by reference. PrintCycleTotal uses this column list for its header.
        /// </summary>
        public List<GridViewDataColumn> Columns
        {
            get => columns;
            set
            {
                if (Equals(value, columns))
                    return;
                columns = value;
                NotifyOfPropertyChange(() => Columns);
            }
        }

        /// <summary>
        /// Turns each picker total of the flush into a PickerFlushArea, with the tuple items passed
        /// in the order 2, 1, 3 and a final 0. When the area update finishes, the callback closes
        /// this view and navigates back to the same cycle, which reloads it.
        /// </summary>
        public void UpdateArea(FlushInfo flush)
        {
            var uarvm = new UpdateCycleFlushAreaViewModel();
            var flushPickerFlushAreas = flush.Flush.PickerTotals.Select(pickerTotal => new PickerFlushArea(pickerTotal.Item2, pickerTotal.Item1, pickerTotal.Item3, 0)).ToList();
            uarvm.Show(flush.Flush.Order, selectedCycle.Guid, selectedCycle.HouseGuid, () =>
                    {
                        Close();
                        Navigator.Go(
                            $"Houses/Cycle/Start?cycleGuid={selectedCycle.Guid}&houseGuid={selectedCycle.HouseGuid}");
                    },
                    flushPickerFlushAreas
                );
        }

        /// <summary>
        /// Returns true at the first field that differs from the loaded cycle. Nullable comparisons
        /// treat two nulls as equal: a loaded FillDate of null with no date picked counts as
        /// unchanged, while picking a date makes this true.
        /// </summary>
        private bool DetermineCanSave()
        {
            if (selectedCycle == null)
                return false;
            // Dates
            if (selectedCycle.FillDate != fillDate)
                return true;
            if (selectedCycle.EndDate != endDate)
                return true;
            if (selectedCycle.BreakDate != breakDate)
                return true;
            // Area and compost weight
            if (selectedCycle.Area != area)
                return true;
            if (selectedCycle.CompostWeight != compostWeight)
                return true;
            // Suppliers
            var cs = CompostSupplier?.Guid;
            if (selectedCycle.CompostSupplier != cs)
                return true;
            var ss = CasingSupplier?.Guid;
            if (selectedCycle.CasingSupplier != ss)
                return true;
            // Notes and spawn
            if (selectedCycle.Notes != Notes)
                return true;
            if (selectedCycle.Spawn != Spawn)
                return true;
            // Supplement
            if ((selectedCycle.CompostHasSupplement ?? false) != HasSupplement)
                return true;
            // Moisture
            if (selectedCycle.Moisture != Moisture)
                return true;
            if (Type != selectedCycle.Type)
                return true;
            return false;
        }

        /// <summary>
        /// Needs a loaded cycle for the title. The table uses the current totals rows and Columns,
        /// so it prints whatever view option is selected.
        /// </summary>
        public void PrintCycleTotal()
        {
            var doc = new FlowDocument();
            doc.FontSize = 11;
            var title = new Paragraph();
            title.Inlines.Add($"{details.HouseName} Cycle: {selectedCycle}");
            doc.Blocks.Add(title);
            BuildPrintDocument(doc, totalCollectionView, columns);
            var pp = new PrintPreview();
            pp.Show(doc, PageOrientation.Landscape, true);
        }

        /// <summary>
        /// Adds a table column and a bold header cell for each visible grid column. The first
        /// header cell gets a different border. The header row shares its row group with the data
        /// rows. Each data item is turned into a row by BuildRow with the same columns, a
        /// first-column style and a style for the other cells.
        /// </summary>
        private static void BuildPrintDocument(FlowDocument doc, System.Collections.IEnumerable dt,
            IEnumerable<GridViewDataColumn> columns)
        {
            var t = new Table();
            doc.Blocks.Add(t);
            t.CellSpacing = 0;
            var rowGroup = new TableRowGroup();
            var row = new TableRow();
            rowGroup.Rows.Add(row);
            var first = true;
            foreach (var c in columns)
                if (c.IsVisible)
                {
                    t.Columns.Add(new TableColumn());
                    if (first)
                        row.Cells.Add(new TableCell(new Paragraph(new Run(c.Header.ToString())))
                                {FontWeight = FontWeights.Bold}
                            .ApplyFirstColumnHeaderBorder());
                    else
                        row.Cells.Add(new TableCell(new Paragraph(new Run(c.Header.ToString())))
                                {FontWeight = FontWeights.Bold}
                            .ApplyHeaderBorder());
                    first = false;
                }

            t.RowGroups.Add(rowGroup);
            var styleFirst = new Action<TableCell>(ct => ct.ApplyFirstColumnBorder());
            var style = new Action<TableCell>(ct => ct.ApplyBorder());
            foreach (var x in dt)
                rowGroup.Rows.Add(x.BuildRow(columns, 1, styleFirst, style));
        }

        /// <summary>
        /// Prints one flush's current rows and columns under a title with the house, the cycle and
        /// the flush order.
        /// </summary>
        public void PrintFlush(FlushInfo flush)
        {
            var doc = new FlowDocument();
            doc.FontSize = 11;
            var title = new Paragraph();
            title.Inlines.Add(
                $"{details.HouseName} Cycle: {selectedCycle} Flush:{flush.Flush.Order} ");
            doc.Blocks.Add(title);
            BuildPrintDocument(doc, flush.Data, flush.Columns);
            var pp = new PrintPreview();
            pp.Show(doc, PageOrientation.Landscape, true);
        }

        #region Nested type: FlushInfo

        /// <summary>
        /// Wraps one Flush for display. Its grid rows and columns are rebuilt only by RefreshView.
        /// The Area and CompostWeight setters only raise notices for the derived ratios.
        /// </summary>
        public class FlushInfo : INotifyPropertyChanged
        {
            private readonly ObservableCollection<object> items = new ObservableCollection<object>();
            private readonly QueryableCollectionView collectionView;
            private int? area;

            public FlushInfo()
            {
                collectionView = new QueryableCollectionView(items);
            }

            public int? Area
            {
                get => area;
                set
                {
                    area = value;
                    NotifyOfPropertyChanged("WeightPerArea");
                }
            }

            private decimal? compostWeight;

            public decimal? CompostWeight
            {
                get => compostWeight;
                set
                {
                    compostWeight = value;
                    NotifyOfPropertyChanged("WeightPerCompost");
                }
            }

            /// <summary>
            /// Reads through to Flush, so Flush must be set first. The setter discards values.
            /// </summary>
            public decimal? Weight
            {
                get => Flush.Weight;
                set
                {
                }
            }

            public Flush Flush { get; set; }

            public System.Collections.Generic.List<GridViewDataColumn> Columns
            {
                get => columns;
                set
                {
                    columns = value;
                    NotifyOfPropertyChanged("Columns");
                }
            }

            public ICollectionView Data => collectionView;

            /// <summary>
            /// Returns null without a positive area. Example: a flush weight of 600 on an area of
            /// 50 gives 12, shown with "/m²".
            /// </summary>
            public string WeightPerArea
            {
                get
                {
                    if (Area == null || Area <= 0)
                        return null;
                    return $"{(Flush.Weight / Area.Value).ToWeightString()}/m²";
                }
                set
                {
                    // Ignore.
                }
            }

            /// <summary>
            /// Uses the localized PER_TONNE_FORMAT text rather than a fixed suffix. Example: 600
            /// divided by 40 gives 15, which is inserted into that format.
            /// </summary>
            public string WeightPerCompost
            {
                get
                {
                    if (CompostWeight == null || CompostWeight.Value <= 0)
                        return null;
                    return string.Format(Locale.Current.GetText("PER_TONNE_FORMAT"),
                        (Flush.Weight / CompostWeight.Value).ToWeightString());
                }
                set
                {
                    // Ignore.
                }
            }

            private void NotifyOfPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            public event PropertyChangedEventHandler PropertyChanged;

            private System.Collections.Generic.List<GridViewDataColumn> columns;

            /// <summary>
            /// Clears and refills this flush's rows for the given view option and
            /// products/categories choice, passing 0 when no area is set. It then publishes the
            /// columns returned with the rows.
            /// </summary>
            public void RefreshView(CycleViewOption vo, bool prods)
            {
                items.Clear();
                List<GridViewDataColumn> c;
                FlushToDataTable.ToDataTable(Flush, vo, prods, area.GetValueOrDefault(0), out c).ForEach(items.Add);
                Columns = c;
            }
        }

        #endregion Nested type: FlushInfo
    }
}
