/*
 * Drives a weekly forecast grid. It builds one dynamic row for each date and product type, fills
 * each row with harvest estimates and per-customer forecast weights, and exposes the rows through
 * a grouped QueryableCollectionView whose columns are created in code. Show() resets the range to
 * today plus six days and calls Load, while Show(newTotals, contactForecasts) rebuilds Columns
 * from the customer list given to Setup and refills the rows in Refresh. A row member set through
 * dynamic binding comes back through ForecastDetailViewModel.TrySetMember to
 * UpdateCustomerForecast, which converts the unit and forwards the change through
 * UpdateCustomerForecastAction. Changing FromDate, ToDate or the unit after Show() reloads the
 * data, and Print and Export render the same rows and column sums into a FlowDocument.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Printing;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

using ValreTra.FarmManager.Controls;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Planning.Data;
using ValreTra.FarmManager.Printing;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.UI;


namespace ValreTra.FarmManager.Planning.Views
{
    /// <summary>
    /// Keeps its own copies of the product types and customers from the two Setup overloads. Both
    /// must be in place before rows are built, because CreateBlankItems makes one row per product
    /// type and BuildColumns makes one column per customer.
    /// </summary>
    internal class ForecastViewModel : ViewModelBase, IForecastView
    {
        private ObservableCollection<GridViewColumn> columns;
        private List<HouseEstimate> items;
        private List<ContactForecast> contactForecasts;
        private DateTime fromDate;
        private DateTime toDate;
        private bool shown;
        private bool isKg;
        /// <summary>
        /// View over totals; grouping by Date is removed and reapplied on every Refresh.
        /// </summary>
        private QueryableCollectionView totalItems;
        private Action<DateTime, DateTime> submitAction;

        /// <summary>
        /// Backing list of TotalItems. Rows here stay wired to UpdateCustomerForecast until Clear
        /// or the next Refresh detaches them.
        /// </summary>
        private readonly List<ForecastDetailViewModel> totals = new List<ForecastDetailViewModel>();
        private readonly List<ContactData> customers = new List<ContactData>();
        private readonly List<ProductType> productTypes = new List<ProductType>();
        /// <summary>
        /// Maps a customer's Guid string, which is also the row member name and the column binding
        /// path, to its contact, so an edited member name can be turned back into a customer.
        /// </summary>
        private readonly Dictionary<string, ContactData> lookup = new Dictionary<string, ContactData>();
        /// <summary>
        /// 0 means kilograms and 1 means pounds; the IsKg and UnitType setters keep this in step
        /// with isKg.
        /// </summary>
        private int unitType = 1;

        public ForecastViewModel()
        {
            this.TotalItems = new QueryableCollectionView(totals);
            // Choosing the configured unit here also sets UnitType; no Load runs because shown is
            // still false.
            this.IsKg = FarmConfiguration.WeightUnit == WeightUnit.Kg;
        }

        public Action<DateTime, DateTime> SubmitAction
        {
            get => this.submitAction;
            set
            {
                // Delegate equality compares target and method, so assigning the same handler
                // again raises no notifications.
                if (Equals(value, submitAction))
                {
                    return;
                }

                this.submitAction = value;

                // ShowSubmit depends only on SubmitAction, so its change is announced here as
                // well.
                this.NotifyOfPropertyChange(() => this.SubmitAction);
                this.NotifyOfPropertyChange(() => this.ShowSubmit);
            }
        }

        public bool ShowSubmit
        {
            get => this.SubmitAction != null;
            // The setter has no effect; the value always follows SubmitAction.
            set
            { }
        }

        public void Submit()
        {
            // Copied to a local so that the null check and the call use the same delegate.
            var act = this.SubmitAction;

            if (act == null)
            {
                return;
            }

            // Nothing is submitted unless the user answers Yes.
            if (MessageBox.Show("Do you want to submit this forecast?", "Submit Forecast", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }

            act(this.FromDate, this.ToDate);
        }

        public Action<DateTime, Guid, string, decimal> UpdateCustomerForecastAction { get; set; }

        /// <summary>
        /// Replaces the product types; each one becomes a row for every date in CreateBlankItems.
        /// </summary>
        public void Setup(List<ProductType> types)
        {
            this.productTypes.Clear();
            this.productTypes.AddRange(types);
        }

        public override string Title
        {
            get
            {
                return Locale.Current.GetText("FORECAST");
            }
        }

        public ObservableCollection<GridViewColumn> Columns
        {
            get => this.columns;
            private set
            {
                if (ReferenceEquals(value, this.columns))
                {
                    return;
                }

                this.columns = value;
                this.NotifyOfPropertyChange(() => this.Columns);
            }
        }

        public void Show()
        {
            // Order matters: shown stays false while the dates are set, so the FromDate and ToDate
            // setters do not each call Load, and Load runs once explicitly with the final range.
            this.shown = false;

            base.Show();

            this.shell.ShowInContentPanel(this, true);

            // The range runs from today through six days later, which is seven days inclusive.
            this.FromDate = DateTime.Now.Date;
            this.ToDate = this.FromDate.AddDays(6);

            // Columns must exist before Show(newTotals, contactForecasts) is called, because its
            // BuildColumns clears and fills this collection.
            this.Columns = new ObservableCollection<GridViewColumn>();

            this.Load?.Invoke(this.fromDate, this.toDate);

            this.shown = true;
        }

        public override void Close()
        {
            base.Close();

            // Detaching the callbacks and setting Columns to null means Show() must run again
            // before new data can be displayed.
            this.Clear();

            this.Columns = null;
        }

        private void Clear()
        {
            // Callbacks are removed before the rows are dropped, so discarded rows stop forwarding
            // edits to UpdateCustomerForecast.
            if (this.totals != null)
            {
                foreach (var t in this.totals)
                {
                    t.ValueChangedAction = null;
                }
            }

            this.totals?.Clear();
        }

        /// <summary>
        /// Replaces the customer list, one editable column each. lookup is only added to, so Guids
        /// from earlier calls stay mapped and a repeated Guid maps to the latest contact.
        /// </summary>
        public void Setup(List<ContactData> customers)
        {
            this.customers.Clear();

            foreach (var c in customers)
            {
                this.customers.Add(c);
                this.lookup[c.Guid.ToString()] = c;
            }
        }

        public Action<DateTime, DateTime> Load { get; set; }

        public void Show(List<HouseEstimate> newTotals, List<ContactForecast> contactForecasts)
        {
            this.Clear();

            this.items = newTotals;

            var dateList = new List<DateTime>();

            var d = this.FromDate;
            // An inverted range collapses to FromDate alone. With FromDate on a Monday and ToDate
            // on the following Sunday, dateList gets seven days; with ToDate before FromDate it
            // gets one.
            var td = this.ToDate < this.FromDate ? this.FromDate : this.ToDate;

            this.BuildColumns(dateList, d, td);

            this.Refresh(newTotals, dateList, this.customers ?? new List<ContactData>(), contactForecasts);
        }

        /// <summary>
        /// Fills dates from d to td inclusive and rebuilds the grid's columns: a hidden Date column
        /// used only for grouping, read-only Product and Estimate columns, and one editable column
        /// per customer.
        /// </summary>
        private void BuildColumns(List<DateTime> dates, DateTime d, DateTime td)
        {
            this.Columns.Clear();

            // The do-while adds d before comparing, so at least one date is produced even when td
            // is earlier than d.
            do
            {
                dates.Add(d);
                d = d.AddDays(1);
            } while (d <= td);

            // Hidden but groupable: Refresh groups TotalItems by this member, and the printout
            // skips it because it renders only visible columns.
            var dateCol = new GridViewDataColumn()
            {
                DataMemberBinding = new Binding("Date"),
                ShowColumnWhenGrouped = false,
                IsFilterable = false,
                Header = "Date",
                IsReadOnly = true,
                IsGroupable = true,
                GroupMemberPath = "Date",
                IsVisible = false
            };

            this.columns.Add(dateCol);

            var col = new GridViewDataColumn();

            col.DataMemberBinding = new Binding("Product");
            col.IsFilterable = true;
            col.Header = "Product";
            col.IsReadOnly = true;
            col.IsGroupable = true;

            this.columns.Add(col);

            var estimateCol = new GridViewDataColumn();

            estimateCol.DataMemberBinding = new Binding("Estimate");
            estimateCol.IsFilterable = true;
            estimateCol.Header = "Estimate";
            estimateCol.IsReadOnly = true;
            estimateCol.IsGroupable = false;

            // The sum's Field is the binding path, so the footer totals the same member the cells
            // show, formatted to at most one decimal.
            estimateCol.AggregateFunctions.Add(new DynamicDecimalSumFunction() { Field = estimateCol.DataMemberBinding.Path.Path, ResultFormatString = "{0:0.#}" });

            this.columns.Add(estimateCol);

            if (customers != null && customers.Count > 0)
            {
                foreach (var custom in customers)
                {
                    var col2 = new GridViewDataColumn();

                    // Binding by the customer's Guid string matches the member name that
                    // CreateBlankItems and Refresh write on each row. It is also the name
                    // TrySetMember later passes to UpdateCustomerForecast.
                    col2.DataMemberBinding = new Binding(custom.Guid.ToString());
                    col2.AggregateFunctions.Add(new DynamicDecimalSumFunction() { Field = col2.DataMemberBinding.Path.Path, ResultFormatString = "{0:0.#}" });
                    col2.Header = custom.Name;
                    // These are the only editable columns; Product and Estimate are read-only.
                    col2.IsReadOnly = false;
                    col2.TextAlignment = System.Windows.TextAlignment.Right;
                    col2.FooterTextAlignment = TextAlignment.Right;
                    col2.DataType = typeof(double);
                    col2.IsFilterable = false;
                    col2.IsGroupable = false;

                    this.columns.Add(col2);
                }
            }
        }

        /// <summary>
        /// Builds fresh rows on a pool thread and blocks on Result until they are ready. It then
        /// swaps them into totals in one deferred refresh and regroups by Date.
        /// </summary>
        private void Refresh(List<HouseEstimate> newTotals, List<DateTime> dates, List<ContactData> customersList, List<ContactForecast> customerForecasts)
        {
            // The footer of the first column, which is the hidden Date column, names the current
            // unit.
            this.columns[0].Footer = "Total " + (this.IsKg ? "kg" : "lb");

            // Only the Guids are captured for the background work; each becomes a zero-valued
            // member on every row.
            var customerList = customersList.Select(d => d.Guid).ToList();

            var list = Task<List<ForecastDetailViewModel>>.Factory.StartNew(() =>
            {
                var detailList = new List<ForecastDetailViewModel>();

                var lookups = new Dictionary<DateTime, Dictionary<string, ForecastDetailViewModel>>();

                this.CreateBlankItems(dates, lookups, customerList, detailList);

                foreach (var estimate in newTotals)
                {
                    // Estimates whose date is outside the range, or whose Type matches no product
                    // Code, are ignored.
                    if (lookups.TryGetValue(estimate.Date, out var lookup))
                    {
                        if (lookup.TryGetValue(estimate.Type, out var forecastDetail))
                        {
                            // Each estimate is converted to the display unit and rounded to one
                            // decimal before it is added, so the total is a sum of rounded values.
                            // Converted weights of 12.34 and 5.06 on the same date and type give
                            // 12.3 + 5.1 = 17.4.
                            var newValue = decimal.Round(this.IsKg ? WeightExtensions.ToKg(Convert.ToDecimal(estimate.WeightPerTonne)) : WeightExtensions.ToLb(Convert.ToDecimal(estimate.WeightPerTonne)), 1);

                            // The cast relies on CreateBlankItems having stored 0M under Estimate
                            // on every row; Remaining is kept equal to Estimate here.
                            var newEstimateValue = (decimal)(forecastDetail.GetValue("Estimate")) + newValue;

                            forecastDetail.SetValue("Estimate", newEstimateValue);
                            forecastDetail.SetValue("Remaining", newEstimateValue);
                        }
                    }
                }

                foreach(var forecast in customerForecasts)
                {
                    if (lookups.TryGetValue(forecast.Date, out var lookup))
                    {
                        if (lookup.TryGetValue(forecast.Type, out var forecastDetail))
                        {
                            var newValue = decimal.Round(this.IsKg ? WeightExtensions.ToKg(Convert.ToDecimal(forecast.Weight)) : WeightExtensions.ToLb(Convert.ToDecimal(forecast.Weight)), 1);
                            // Customer values are assigned, not summed, so a later forecast for
                            // the same date, type and contact replaces the earlier one. SetValue
                            // bypasses TrySetMember, so filling the rows raises no update
                            // callbacks.
                            forecastDetail.SetValue(forecast.Contact.Guid.ToString(), newValue);
                        }
                    }
                }
                return detailList;
            }).Result;

            // Grouping is removed while the rows change and added back afterwards, so the view
            // regroups the new rows by Date.
            this.TotalItems.GroupDescriptors.Clear();

            // DeferRefresh postpones the view's refresh until the block ends, so removing the old
            // rows and adding the new ones is processed once.
            using (this.TotalItems.DeferRefresh())
            {
                foreach (var t in this.totals)
                {
                    t.ValueChangedAction = null;
                    this.TotalItems.Remove(t);
                }

                this.totals.Clear();

                foreach (var itemDet in list)
                {
                    this.totals.Add(itemDet);
                    // Callbacks are attached only after all values are filled, so the initial
                    // values are never reported back as edits.
                    itemDet.ValueChangedAction = UpdateCustomerForecast;
                }
            }

            this.TotalItems.GroupDescriptors.Add(new GroupDescriptor() { Member = "Date" });
        }

        /// <summary>
        /// Called by a row when one of its members is set dynamically; customerReference is the
        /// member name. Null or unparsable input becomes 0, and decimal.TryParse uses the current
        /// culture.
        /// </summary>
        private void UpdateCustomerForecast(DateTime date, ProductType product, string customerReference, object weight)
        {
            var value = weight != null ? weight.ToString() : null;

            if (value == null)
                value = string.Empty;

            if (!decimal.TryParse(value, out var quantity))
            {
                quantity = 0;
            }

            // Converts from the unit on screen to the configured unit. Showing kg with a pound
            // configuration multiplies by LbsInKg, and showing lb with a kg configuration divides;
            // when the two agree, the value passes through unchanged.
            if (this.isKg && FarmConfiguration.WeightUnit == WeightUnit.Lb)
            {
                quantity = quantity * WeightExtensions.LbsInKg;
            }

            if (!this.isKg && FarmConfiguration.WeightUnit == WeightUnit.Kg)
            {
                quantity = quantity / WeightExtensions.LbsInKg;
            }

            // Only member names found in lookup, the customer Guid strings, are forwarded; any
            // other member name is ignored.
            if (this.lookup.TryGetValue(customerReference, out var data))
            {
                this.UpdateCustomerForecastAction?.Invoke(date, data.Guid, product.Code, quantity);
            }
        }

        /// <summary>
        /// Makes one zero-filled row for each date and product type and registers it both in list
        /// and in lookups, keyed by date and then by product Code, so Refresh can find the row for
        /// an estimate. Two dates and three product types give six rows.
        /// </summary>
        private void CreateBlankItems(List<DateTime> dates, Dictionary<DateTime, Dictionary<string, ForecastDetailViewModel>> lookups, List<Guid> customerList, List<ForecastDetailViewModel> list)
        {
            foreach (var date in dates)
            {
                var starting = new Dictionary<string, ForecastDetailViewModel>();

                lookups[date] = starting;

                foreach (var c in this.productTypes)
                {
                    // dynamic sends the named assignments below through TrySetMember;
                    // ValueChangedAction is still null, so they only store values.
                    dynamic itemDet = new ForecastDetailViewModel();
                    itemDet.SetValue("Estimate", 0M);
                    itemDet.Product = c.Description;
                    itemDet.ProductType = c;
                    itemDet.DateTime = date;
                    // Display text is the abbreviated day name followed by the short date, both in
                    // the current culture; the DateTime member keeps the real date for callbacks.
                    itemDet.Date = date.ToString("ddd") + " " + date.ToShortDateString();
                    itemDet.SetValue("Remaining", 0M);
                    foreach (var custom in customerList)
                    {
                        itemDet.SetValue(custom.ToString(), 0M);
                    }

                    // If two product types share a Code, both rows are listed, but Refresh finds
                    // only the later one.
                    starting[c.Code] = itemDet;
                    list.Add(itemDet);
                }
            }
        }

        public DateTime FromDate
        {
            get => this.fromDate;
            set
            {
                if (value.Equals(this.fromDate))
                {
                    return;
                }

                this.fromDate = value;

                this.NotifyOfPropertyChange(() => this.FromDate);

                // Once Show() has finished, each change of the start date reloads the data for the
                // new range.
                if (this.Load != null && this.shown)
                {
                    this.Load(this.fromDate, this.toDate);
                }
            }
        }

        public DateTime ToDate
        {
            get => this.toDate;
            set
            {
                if (value.Equals(this.toDate))
                {
                    return;
                }

                this.toDate = value;

                this.NotifyOfPropertyChange(() => this.ToDate);

                // Same reload rule as FromDate.
                if (this.Load != null && this.shown)
                {
                    this.Load(this.fromDate, this.toDate);
                }
            }
        }

        public QueryableCollectionView TotalItems
        {
            get => this.totalItems;
            private set
            {
                if (Equals(value, this.totalItems))
                {
                    return;
                }

                this.totalItems = value;

                this.NotifyOfPropertyChange(() => this.TotalItems);
            }
        }

        public bool IsKg
        {
            get => this.isKg;
            set
            {
                if (value.Equals(this.isKg))
                {
                    return;
                }

                this.isKg = value;

                // IsKg and UnitType set each other, and their equality guards end the loop.
                // Setting UnitType to 0 while IsKg is false sets unitType and then IsKg to true,
                // whose call back to UnitType returns at once, so Load runs a single time.
                this.UnitType = this.isKg ? 0 : 1;

                this.NotifyOfPropertyChange(() => this.IsKg);

                // Reloads so the rows are rebuilt in the new unit, since Refresh converts the
                // weights at build time.
                if (this.Load != null && this.shown)
                {
                    this.Load(this.fromDate, this.toDate);
                }
            }
        }

        public int UnitType
        {
            get => this.unitType;
            set
            {
                if (value == this.unitType)
                {
                    return;
                }

                this.unitType = value;

                this.NotifyOfPropertyChange(() => this.UnitType);

                this.IsKg = this.unitType == 0;
            }
        }

        /// <summary>
        /// Builds the document from the current rows and opens a landscape preview; any failure is
        /// logged instead of thrown.
        /// </summary>
        public void Print()
        {
            if (this.TotalItems == null)
            {
                return;
            }
            try
            {
                var doc = this.BuildDocument();

                var preview = new PrintPreview();
                preview.Show(doc, PageOrientation.Landscape, true);
            }
            catch (Exception ex)
            {
                LogManager.Log<ForecastViewModel>(ex);
            }
        }

        private FlowDocument BuildDocument()
        {
            // A heading with the title and the date range, followed by the grid rendered as a
            // table.
            var doc = new FlowDocument();

            doc.FontSize = 11;

            var para = new Paragraph();

            para.Inlines.Add(new Run($"{this.Title} {this.FromDate.ToShortDateString()} : {this.ToDate.ToShortDateString()}"));

            doc.Blocks.Add(para);

            this.DataTableToPrint(doc);

            return doc;
        }

        /// <summary>
        /// Same document as Print, handed to Exporter in landscape; failures are logged.
        /// </summary>
        public void Export()
        {
            try
            {
                var doc = this.BuildDocument();

                Exporter.Export(doc, PageOrientation.Landscape);
            }
            catch (Exception ex)
            {
                LogManager.Log<ForecastViewModel>(ex);
            }
        }

        /// <summary>
        /// Mirrors the grid with a bold header cell per visible column and the grouped body from
        /// BuildRows. When any visible column has a footer or an aggregate, it also adds a bold
        /// footer row.
        /// </summary>
        private void DataTableToPrint(FlowDocument doc)
        {
            var table = new Table();

            doc.Blocks.Add(table);
            table.CellSpacing = 0;

            var rowGroup = new TableRowGroup();
            table.RowGroups.Add(rowGroup);

            var headerRow = new TableRow();
            rowGroup.Rows.Add(headerRow);
            // The footer row is created now but appended only after the body rows, so it ends the
            // table.
            var footerRow = new TableRow();

            var isFirstColumn = true;
            var hasFooter = false;

            // Only visible columns are rendered, so the hidden Date column appears only as the
            // group header rows.
            foreach (var col in this.Columns)
            {
                if (col.IsVisible)
                {
                    table.Columns.Add(new System.Windows.Documents.TableColumn());
                    var headerCell = new TableCell(new Paragraph(new Run(col.Header.ToString())) { FontWeight = FontWeights.Bold });

                    if (isFirstColumn)
                    {
                        headerCell.ApplyFirstColumnHeaderBorder();
                    }
                    else
                    {
                        headerCell.ApplyHeaderBorder();
                    }

                    headerRow.Cells.Add(headerCell);

                    if (!hasFooter)
                    {
                        if (col.Footer != null || col.AggregateFunctions.Count > 0)
                        {
                            hasFooter = true;
                        }
                    }

                    isFirstColumn = false;
                }
            }

            // table.Columns.Count is the number of visible columns, used as the span of each group
            // header.
            this.BuildRows(rowGroup, this.TotalItems, table.Columns.Count);

            if (hasFooter)
            {
                isFirstColumn = true;
                foreach (var col in this.columns)
                {
                    if (col.IsVisible)
                    {
                        var aggregateDisplay = new StringBuilder();
                        if (col.Footer != null)
                        {
                            aggregateDisplay.AppendLine(col.Footer.ToString());
                        }

                        foreach (var aggregate in col.AggregateFunctions)
                        {
                            if (aggregate is SumFunction || aggregate is DoubleSumFunction || aggregate is DecimalSumFunction || aggregate is DynamicDecimalSumFunction)
                            {
                                // Sums are recomputed from the rows rather than read from the
                                // grid. The cast holds because BuildColumns creates only
                                // GridViewDataColumn.
                                var dataMemberBinding = ((GridViewDataColumn)col).DataMemberBinding.Path.Path;

                                var aggregateValue = 0M;

                                // Rows are flattened out of the Date groups so that each leaf row
                                // is counted once.
                                foreach (var item in FlattenItems(this.TotalItems))
                                {
                                    try
                                    {
                                        // A row that lacks the member, or holds a value Convert
                                        // cannot turn into a decimal, is skipped by the empty
                                        // catch.
                                        aggregateValue += Convert.ToDecimal(((IDictionary<string, object>)item)[dataMemberBinding]);
                                    }
                                    catch
                                    {
                                    }
                                }
                                // With 17.4 and 5 in a column, the footer reads 22.4; a Footer
                                // text, when set, appears on the line above.
                                aggregateDisplay.AppendLine(aggregateValue.ToString("0.#"));
                            }
                        }

                        var footerCell = new TableCell(new Paragraph(new Run(aggregateDisplay.ToString())) { FontWeight = FontWeights.Bold });
                        if (isFirstColumn)
                        {
                            footerCell.ApplyFirstColumnBorder();
                        }
                        else
                        {
                            footerCell.ApplyBorder();
                        }

                        footerRow.Cells.Add(footerCell);

                        isFirstColumn = false;
                    }
                }

                rowGroup.Rows.Add(footerRow);
            }
        }

        /// <summary>
        /// Walks the view's items. A group yields a bold header row spanning all columns with its
        /// key, here the Date text, and then its own rows by recursion; any other item is cast to a
        /// dictionary and gets one cell per visible column.
        /// </summary>
        private void BuildRows(TableRowGroup rowGroup, IEnumerable items, int columnCount)
        {
            foreach (var item in items)
            {
                if (item is AggregateFunctionsGroup itemGroup)
                {
                    var row = new TableRow();
                    row.Cells.Add(new TableCell(new Paragraph(new Run(itemGroup.Key != null ? itemGroup.Key.ToString() : string.Empty))) { ColumnSpan = columnCount, FontWeight = FontWeights.Bold });
                    rowGroup.Rows.Add(row);
                    this.BuildRows(rowGroup, itemGroup.Items, columnCount);
                }
                else
                {
                    // ForecastDetailViewModel implements IDictionary<string, object>, which makes
                    // this cast valid for the rows built here.
                    var cy = (IDictionary<string, object>)item;
                    var row = new TableRow();
                    rowGroup.Rows.Add(row);

                    var firstCol = true;
                    foreach (var col in this.Columns)
                    {
                        if (col.IsVisible)
                        {
                            BindColumn((GridViewDataColumn)col, cy, row, firstCol);
                            firstCol = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Yields the leaf dictionaries beneath any depth of groups; items that are neither groups
        /// nor dictionaries are skipped.
        /// </summary>
        private static IEnumerable<IDictionary<string, object>> FlattenItems(IEnumerable items)
        {
            foreach (var item in items)
            {
                if (item is AggregateFunctionsGroup group)
                {
                    foreach (var inner in FlattenItems(group.Items))
                    {
                        yield return inner;
                    }
                }
                else if (item is IDictionary<string, object> entry)
                {
                    yield return entry;
                }
            }
        }

        private static void BindColumn(GridViewDataColumn column, IDictionary<string, object> cy, TableRow row, bool firstCol)
        {
            var binding = column.DataMemberBinding;

            // The indexer throws when the row lacks the binding path. Rows from CreateBlankItems
            // hold Product, Estimate and every customer Guid, matching the columns built from the
            // same customer list.
            var val = cy[binding.Path.Path];

            // With a StringFormat, the value is formatted as the first matching type among
            // DateTime, decimal, double and int, and otherwise used as a string. The bindings made
            // in BuildColumns set no StringFormat, so their cells take the ToString branch below.
            if (!string.IsNullOrWhiteSpace(binding.StringFormat))
            {
                var value = string.Empty;

                if (val is DateTime dateTimeValue)
                {
                    value = dateTimeValue.ToString(binding.StringFormat);
                }
                
                if(string.IsNullOrEmpty(value))
                {
                    if (val is decimal decimalValue)
                    {
                        value = decimalValue.ToString(binding.StringFormat);
                    }
                }

                if (string.IsNullOrEmpty(value))
                {
                    if (val is double doubleValue)
                    {
                        value = doubleValue.ToString(binding.StringFormat);
                    }
                }

                if (string.IsNullOrEmpty(value))
                {
                    if (val is int intValue)
                    {
                        value = intValue.ToString(binding.StringFormat);
                    }
                }

                if (string.IsNullOrEmpty(value))
                {
                    value = val as string;
                }

                var cell = new TableCell(new Paragraph(new Run(value)));
                if (firstCol)
                {
                    cell.ApplyFirstColumnBorder();
                }
                else
                {
                    cell.ApplyBorder();
                }

                row.Cells.Add(cell);
            }
            else
            {
                // Without a format, null prints as empty text and any other value uses ToString,
                // so a decimal 0M prints as 0.
                var cell = new TableCell(new Paragraph(new Run(val != null ? val.ToString() : string.Empty)));
                if (firstCol)
                {
                    cell.ApplyFirstColumnBorder();
                }
                else
                {
                    cell.ApplyBorder();
                }

                row.Cells.Add(cell);
            }
        }

        /// <summary>
        /// A row whose members live in an ExpandoObject. Dynamic access goes through TryGetMember
        /// and TrySetMember, while the IDictionary members, SetValue and GetValue reach the same
        /// store directly; only a dynamic member set raises ValueChangedAction.
        /// </summary>
        internal class ForecastDetailViewModel : DynamicObject, IDictionary<string, object>
        {
            private readonly IDictionary<string, object> expandoLookup;
            private readonly ExpandoObject expandoObject = new ExpandoObject();

            public ForecastDetailViewModel()
            {
                // The same ExpandoObject viewed through its IDictionary interface, so both access
                // paths share one set of members.
                this.expandoLookup = this.expandoObject;
            }

            /// <summary>
            /// Receives the row's DateTime, its ProductType, the member name and the new value.
            /// </summary>
            public Action<DateTime, ProductType, string, object> ValueChangedAction { get; set; }

            public override bool TryGetMember(GetMemberBinder binder, out object result)
            {
                // Returns false for unknown names, which makes the dynamic binder throw for that
                // member.
                return this.expandoLookup.TryGetValue(binder.Name, out result);
            }

            public override bool TrySetMember(SetMemberBinder binder, object value)
            {
                // The value is stored before the callback runs, so the callback sees the new
                // state.
                this.expandoLookup[binder.Name] = value;

                dynamic self = this;

                var action = this.ValueChangedAction;

                if (action != null)
                {
                    // Reads DateTime and ProductType dynamically, so while a callback is attached
                    // both must already be set on the row or this line throws.
                    action.Invoke(self.DateTime, self.ProductType, binder.Name, value);
                }

                return true;
            }

            public void SetValue(string key, object value)
            {
                this.expandoLookup[key] = value;
            }

            public object GetValue(string key)
            {
                // Returns null for an absent key instead of throwing.
                this.expandoLookup.TryGetValue(key, out var result);
                return result;
            }

            public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
            {
                return this.expandoLookup.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }

            public void Add(KeyValuePair<string, object> item)
            {
                this.expandoLookup.Add(item);
            }

            public void Clear()
            {
                this.expandoLookup.Clear();
            }

            public bool Contains(KeyValuePair<string, object> item)
            {
                return this.expandoLookup.Contains(item);
            }

            public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
            {
                this.expandoLookup.CopyTo(array, arrayIndex);
            }

            public bool Remove(KeyValuePair<string, object> item)
            {
                return this.expandoLookup.Remove(item);
            }

            public int Count => this.expandoLookup.Count;

            public bool IsReadOnly => this.expandoLookup.IsReadOnly;

            public bool ContainsKey(string key)
            {
                return this.expandoLookup.ContainsKey(key);
            }

            public void Add(string key, object value)
            {
                this.expandoLookup.Add(key, value);
            }

            public bool Remove(string key)
            {
                return this.expandoLookup.Remove(key);
            }

            public bool TryGetValue(string key, out object value)
            {
                return this.expandoLookup.TryGetValue(key, out value);
            }

            public object this[string key]
            {
                // Unlike GetValue, reading a missing key here throws KeyNotFoundException.
                get => this.expandoLookup[key];
                // Setting through the indexer bypasses ValueChangedAction, just as SetValue does.
                set => this.expandoLookup[key] = value;
            }

            public ICollection<string> Keys => this.expandoLookup.Keys;

            public ICollection<object> Values => this.expandoLookup.Values;
        }
    }
}
