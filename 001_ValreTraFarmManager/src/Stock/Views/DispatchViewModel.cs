/*
 * Backs a WPF screen that lists stock despatches or receipts per customer over a date range, and
 * builds printable FlowDocument reports from them. Changing either date, or calling Show, raises
 * the Load event with the current range. Results come back through SetTransaction, which sorts
 * them by contact name, appends a shared grand-total wrapper and publishes the list as
 * Transactions. Print lays out a landscape summary with a per-product table and a per-category
 * table. PrintCustomer and ExportCustomer build a portrait, docket-level report for one customer.
 * A ShowValue toggle is read from and saved to the local "options" store and is pushed onto every
 * loaded total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.Printing;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Entities;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Views
{
    /// <summary>
    /// Screen model for the despatch and receipt lists; data flows in through SetTransaction, and
    /// requests flow out through the Load and Display events.
    /// </summary>
    public class DispatchViewModel : ViewModelBase, IDispatchView
    {
        /// <summary>
        /// Loaded rows bound to the list. When SetTransaction fills it, its last element is
        /// totalWrapper.
        /// </summary>
        private List<StockTransactionTotalWrapper> transactions;
        /// <summary>
        /// Mirror flag of receipts: the two setters keep despatches equal to !receipts.
        /// </summary>
        private bool despatches;
        private bool receipts;
        /// <summary>
        /// A single wrapper reused for every load. SetTransaction overwrites its total and count
        /// instead of creating a new one, so the report builders always read the grand total from
        /// this field.
        /// </summary>
        private readonly StockTransactionTotalWrapper totalWrapper = new StockTransactionTotalWrapper();
        /// <summary>
        /// Both dates start at today's date with no time part, so the first range covers one day.
        /// </summary>
        private DateTime toDate = DateTime.Now.Date;
        private DateTime fromDate = DateTime.Now.Date;
        private readonly ILocalStore localStore;
        private bool showValue;
        /// <summary>
        /// Whether money columns are allowed. Customer reports read this flag rather than showValue
        /// to decide on value columns.
        /// </summary>
        private bool canShowValue;

        /// <summary>
        /// The persisted option is read straight into the field before any binding exists, so no
        /// change notification is raised and nothing is written back.
        /// </summary>
        public DispatchViewModel(ILocalStore localStore)
        {
            this.localStore = localStore;
            LoadShowValueOption();
        }

        /// <summary>
        /// Clears the content panel and shows this view first, and only then raises Load, so the
        /// results land in a view that is already displayed.
        /// </summary>
        public override void Show()
        {
            shell.ResetContentPanel(true);
            shell.ShowInContentPanel(this, true);
            DoLoad();
        }

        public override string Title
        {
            // The title depends only on Receipts. Show(bool, bool) and the Receipts setter both
            // raise its change notification.
            get { return Receipts ? "Receipts" : "Despatch"; }
        }

        public DateTime FromDate
        {
            get { return fromDate; }
            set
            {
                // The equality guard stops a reload when a binding writes the same date back.
                if (value.Equals(fromDate)) return;
                fromDate = value;
                NotifyOfPropertyChange(() => FromDate);
                // Every real change reloads at once. Setting both dates one after the other raises
                // Load twice, and the first call carries the new FromDate with the old ToDate.
                DoLoad();
            }
        }

        public DateTime ToDate
        {
            get { return toDate; }
            set
            {
                if (value.Equals(toDate)) return;
                toDate = value;
                NotifyOfPropertyChange(() => ToDate);
                DoLoad();
            }
        }

        /// <summary>
        /// Prints a summary of every loaded customer in landscape, using the tables built by
        /// BuildDocument().
        /// </summary>
        public void Print()
        {
            var document = BuildDocument();

            var pp = new PrintPreview();
            pp.Show(document, System.Printing.PageOrientation.Landscape,true);
        }

        /// <summary>
        /// Turning this off goes through the ShowValue setter, so every loaded total is switched
        /// off and "N" is saved. Turning it on leaves ShowValue as it was. No change notification
        /// is raised for this property.
        /// </summary>
        public bool CanShowValue { get { return canShowValue; } set { canShowValue = value; if (!canShowValue) ShowValue = false; } }

        /// <summary>
        /// The new value is pushed onto each loaded total, including the grand total, because it
        /// sits in the same list. It is then persisted. SetTransaction copies the current value
        /// onto newly loaded totals, so the choice survives reloads.
        /// </summary>
        public bool ShowValue { get { return showValue; } set { if (value == showValue) return;

                    showValue = value; NotifyOfPropertyChange(() => ShowValue);

                    var list = transactions;
                    if (list != null)
                        list.ForEach(t => t.StockTransactionTotal.ShowValue = showValue);

                    SaveShowValueOption(showValue);
                }
        }

        /// <summary>
        /// Only a stored "Y", in any case, turns values on. A missing key, any other text, or a
        /// store that cannot be opened leaves the field at false.
        /// </summary>
        private void LoadShowValueOption()
        {
            if (localStore.OpenRead("options"))
            {
                showValue = string.Equals("Y", localStore.GetValue("StockTransactionsShowValue"), StringComparison.OrdinalIgnoreCase);
                localStore.Close();
            }
        }
        /// <summary>
        /// Stores "Y" or "N". If OpenWrite fails, nothing is saved, but the in-memory value has
        /// already changed.
        /// </summary>
        private void SaveShowValueOption(bool showValue)
        {
            if (localStore.OpenWrite("options", true))
            {
                localStore.SetValue("StockTransactionsShowValue",  showValue ? "Y" : "N");
                localStore.Close();
            }
        }

        /// <summary>
        /// The heading is the farm name plus " Despatch " or " Receipt ", followed by "{0} - {1}"
        /// filled with the short date strings of fromDate and toDate. The product table is added
        /// before the category table.
        /// </summary>
        private FlowDocument BuildDocument()
        {
            var document = new FlowDocument() { FontSize = 11 };

            var pg = new Paragraph();
            var txt = (Receipts ? " Receipt " : " Despatch ") + " {0} - {1}";
            pg.Inlines.Add(new Run(string.Format(FarmManager.FarmConfiguration.Name +txt, fromDate.ToShortDateString(), toDate.ToShortDateString())));
            document.Blocks.Add(pg);

            BuildTotals(document);
            BuildCategories(document);
            return document;
        }

        /// <summary>
        /// Lays out the weight per product category. There is one column per category in the grand
        /// total's CategoryTotals, one row per Transactions entry, and a final Total row. The
        /// header row and the totals row are filled in the same loop, so their cells follow the
        /// same category order.
        /// </summary>
        private void BuildCategories(FlowDocument doc)
        {
            var table = new Table();
            doc.Blocks.Add(table);

            table.CellSpacing = 0;

            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());

            var rows = new TableRowGroup();
            table.RowGroups.Add(rows);

            var row = new TableRow();
            // The Customer header spans two columns. The Weight cell and each category cell take
            // one column each.
            row.Cells.Add(new TableCell(new Paragraph(new Run("Customer"))) { ColumnSpan = 2 }.ApplyFirstColumnHeaderBorder());
            row.Cells.Add(new TableCell(new Paragraph(new Run("Weight"))).ApplyHeaderBorder());

            var totals = new TableRow();
            totals.Cells.Add(new TableCell(new Paragraph(new Run("Total"))) { ColumnSpan = 2 }.ApplyFirstColumnBorder());
            totals.Cells.Add(new TableCell(new Paragraph(new Run(totalWrapper.StockTransactionTotal.Weight.ToWeightString()))).ApplyBorder());
            foreach (var productTotal in totalWrapper.StockTransactionTotal.CategoryTotals)
            {
                // A column is added for each category while its header cell and total cell are
                // created.
                table.Columns.Add(new TableColumn());
                row.Cells.Add(new TableCell(new Paragraph(new Run(productTotal.ProductCategory))).ApplyHeaderBorder());
                var para = new Paragraph(new Run(productTotal.Weight.ToWeightString()))
                { KeepTogether = true };
                para.Inlines.Add(new LineBreak());
                para.Inlines.Add(new Run(productTotal.Percentage.ToPercentageString()));
                totals.Cells.Add(new TableCell(para).ApplyBorder());
            }
            // The header row goes in first. The totals row is already built, but it is added after
            // the customer rows so it prints last.
            rows.Rows.Add(row);

            Transactions.ForEach(st =>
            {
                var stockTransactionTotal = st.StockTransactionTotal;
                // ToDictionary throws on a duplicate key, so each total's CategoryTotals must name
                // every category only once.
                var lookup =
                    stockTransactionTotal.CategoryTotals.ToDictionary(
                        prd => prd.ProductCategory);

                var trow = new TableRow();
                trow.Cells.Add(new TableCell(new Paragraph(new Run(stockTransactionTotal.Contact == null ? "" : stockTransactionTotal.Contact.Name)) { KeepTogether = true }) { ColumnSpan = 2 }.ApplyFirstColumnBorder());
                var para = new Paragraph(new Run(stockTransactionTotal.Weight.ToWeightString()))
                { KeepTogether = true };
                para.Inlines.Add(new LineBreak());
                // The customer's weight as a share of the grand total weight, formatted by
                // AsPercentage.
                para.Inlines.Add(new Run(stockTransactionTotal.Weight.AsPercentage(totalWrapper.StockTransactionTotal.Weight)));
                trow.Cells.Add(new TableCell(para).ApplyBorder());
                // Walking the grand total's categories, rather than this customer's own, keeps
                // each row's cells under the header columns in header order.
                foreach (var f in totalWrapper.StockTransactionTotal.CategoryTotals)
                {
                    ProductTotal p;
                    if (!lookup.TryGetValue(f.ProductCategory, out p))
                    {
                        // A customer without this category gets a blank bordered cell. This keeps
                        // the later cells under their own headers.
                        trow.Cells.Add(new TableCell(new Paragraph(new Run(""))).ApplyBorder());
                        continue;
                    }
                    para = new Paragraph(new Run(p.Weight.ToWeightString())) { KeepTogether = true };
                    para.Inlines.Add(new LineBreak());
                    para.Inlines.Add(new Run(p.Percentage.ToPercentageString()));
                    trow.Cells.Add(new TableCell(para).ApplyBorder());
                }

                rows.Rows.Add(trow);
            });

            rows.Rows.Add(totals);
        }

        /// <summary>
        /// Same layout as BuildCategories, but keyed by product. Each cell stacks quantity, weight
        /// and percentage on three lines.
        /// </summary>
        private void BuildTotals(FlowDocument doc)
        {
            var table = new Table();
            doc.Blocks.Add(table);

            table.CellSpacing = 0;

            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());

            var rows = new TableRowGroup();
            table.RowGroups.Add(rows);

            var row = new TableRow();
            row.Cells.Add(new TableCell(new Paragraph(new Run("Customer"))) { ColumnSpan = 2 }.ApplyFirstColumnHeaderBorder());
            row.Cells.Add(new TableCell(new Paragraph(new Run("Weight"))).ApplyHeaderBorder());

            var totals = new TableRow();
            totals.Cells.Add(new TableCell(new Paragraph(new Run("Total"))) { ColumnSpan = 2 }.ApplyFirstColumnBorder());
            totals.Cells.Add(new TableCell(new Paragraph(new Run(totalWrapper.StockTransactionTotal.Weight.ToWeightString()))).ApplyBorder());
            // One column per product in the grand total, added in step with the header and total
            // cells.
            foreach (var productTotal in totalWrapper.StockTransactionTotal.ProductTotals)
            {
                table.Columns.Add(new TableColumn());
                row.Cells.Add(new TableCell(new Paragraph(new Run(productTotal.ProductName))).ApplyHeaderBorder());
                var para = new Paragraph(new Run(productTotal.Quantity.ToString()))
                           {KeepTogether = true};
                para.Inlines.Add(new LineBreak());
                para.Inlines.Add(new Run(productTotal.Weight.ToWeightString()));
                para.Inlines.Add(new LineBreak());
                para.Inlines.Add(new Run(productTotal.Percentage.ToPercentageString()));
                totals.Cells.Add(new TableCell(para).ApplyBorder());
            }
            rows.Rows.Add(row);

            Transactions.ForEach(st =>
                                     {
                                         var stockTransactionTotal = st.StockTransactionTotal;
                                         // The key is the product guid plus the optional contact
                                         // product guid. Tuple compares by value, so a new tuple
                                         // built later finds the entry. The same product under two
                                         // contact product guids forms two columns, and a repeated
                                         // pair makes ToDictionary throw.
                                         var lookup =
                                             stockTransactionTotal.ProductTotals.ToDictionary(
                                                 prd => new Tuple<Guid, Guid?>(prd.ProductGuid, prd.ContactProductGuid));
                                        
                                         var trow = new TableRow();
                                         trow.Cells.Add(new TableCell(new Paragraph(new Run(stockTransactionTotal.Contact == null ? "" : stockTransactionTotal.Contact.Name)){KeepTogether = true}) { ColumnSpan = 2 }.ApplyFirstColumnBorder());
                                         var para = new Paragraph(new Run(stockTransactionTotal.Weight.ToWeightString()))
                                                    { KeepTogether = true };
                                         para.Inlines.Add( new LineBreak());
                                         para.Inlines.Add( new Run(stockTransactionTotal.Weight.AsPercentage(totalWrapper.StockTransactionTotal.Weight)));
                                         trow.Cells.Add(new TableCell(para).ApplyBorder());
                                         // The grand total's product order fixes the column order
                                         // for every customer row.
                                         foreach (var f in totalWrapper.StockTransactionTotal.ProductTotals)
                                         {
                                             ProductTotal p;
                                             if (!lookup.TryGetValue(new Tuple<Guid, Guid?>(f.ProductGuid, f.ContactProductGuid), out p))
                                             {
                                                 // A blank bordered cell for a product this customer
                                                 // did not take, so the remaining cells stay aligned.
                                                 trow.Cells.Add(new TableCell(new Paragraph(new Run(""))).ApplyBorder());
                                                 continue;
                                             }
                                             para = new Paragraph(new Run(p.Quantity.ToString())) { KeepTogether = true};
                                             para.Inlines.Add(new LineBreak());
                                             para.Inlines.Add(new Run(p.Weight.ToWeightString()));
                                             para.Inlines.Add(new LineBreak());
                                             para.Inlines.Add(new Run(p.Percentage.ToPercentageString()));
                                             trow.Cells.Add(new TableCell(para).ApplyBorder());
                                         }
                                         
                                         rows.Rows.Add(trow);
                                     });
            
            rows.Rows.Add(totals);
        }

        /// <summary>
        /// Hands control to the add-despatch flow through the navigator.
        /// </summary>
        public void Add()
        {
            Navigator.Go("Stock/AddDispatch/Start");
        }

        /// <summary>
        /// Same flow, started at its receipt entry point.
        /// </summary>
        public void AddReceipt()
        {
            Navigator.Go("Stock/AddDispatch/StartReceipt");
        }

        private void DoLoad()
        {
            // The event is copied to a local before the null check, so a handler removed between
            // the check and the call cannot leave a null invocation.
            var handler = Load;
            if (handler != null) handler(FromDate, ToDate);
        }

        /// <summary>
        /// Setting Receipts also sets Despatches through its setter, so the next line usually finds
        /// the value already equal and returns. Title is notified here as well, because the
        /// Receipts setter skips notifications when the mode does not change, for example when
        /// receipts are shown twice.
        /// </summary>
        public void Show(bool showRecepts, bool canShowValue)
        {
            Receipts = showRecepts;
            Despatches = !showRecepts;
            CanShowValue = canShowValue;
            NotifyOfPropertyChange(() => Title);
            Show();
        }

        public bool Receipts
        {
            get { return receipts; }
            // Private, so callers switch the mode through Show(bool, bool) or Despatches. It sets
            // Despatches to the opposite value. That setter then writes Receipts = !Despatches,
            // which equals the current value, so the guard returns and the mutual calls end.
            private set
            {
                if (value.Equals(receipts)) return;
                receipts = value;
                NotifyOfPropertyChange(() => Receipts);
                NotifyOfPropertyChange(() => Title);
                Despatches = !Receipts;
            }
        }

        public bool Despatches
        {
            get { return despatches; }
            // Setting this flips Receipts through its private setter. Title is notified from
            // there, so a binding on Despatches alone can switch the screen's mode.
            set
            {
                if (value.Equals(despatches)) return;
                despatches = value;
                NotifyOfPropertyChange(() => Despatches);
                Receipts = !Despatches;
            }
        }

        /// <summary>
        /// Raised with the FromDate and ToDate of the range to load.
        /// </summary>
        public event Action<DateTime, DateTime> Load;

        /// <summary>
        /// If either argument is null, Transactions is cleared and totalWrapper keeps whatever
        /// total it held before.
        /// </summary>
        public void SetTransaction(List<StockTransactionTotal> transactions, StockTransactionTotal total)
        {
            if (transactions == null ||  total == null)
            {
                Transactions = null;
                return;
            }
            // Totals without a contact have a null key, and the default string comparer sorts
            // nulls first.
            transactions = transactions.OrderBy(t => t.Contact?.Name).ToList();
            // Copies the current toggle onto each total, and onto the grand total below, so newly
            // loaded rows match the checkbox.
            transactions.ForEach(t => t.ShowValue = ShowValue);
            total.ShowValue = ShowValue;

            // Each wrapper counts its underlying transactions. A total whose Transactions list is
            // null counts 0.
            var wrappers = transactions
                .Select(stockTransactionTotal => new StockTransactionTotalWrapper
                {
                    StockTransactionTotal = stockTransactionTotal, 
                    Count = stockTransactionTotal.Transactions?.Count ?? 0
                }).ToList();

            totalWrapper.StockTransactionTotal = total;
            // The grand count is the sum of the customer counts. For example, customers with 2, 0
            // and 5 transactions give 7.
            totalWrapper.Count = wrappers.Sum(tt => tt.Count);
            // The grand-total wrapper is appended as the last row of the bound list.
            wrappers.Add(totalWrapper);

            // A new list is built on each load, so the reference comparison in the setter fails
            // and the change is always announced.
            Transactions = wrappers;
        }

        /// <summary>
        /// Raised with the Guid of the list item the user picked.
        /// </summary>
        public event Action<Guid> Display;

        public List<StockTransactionTotalWrapper> Transactions
        {
            get { return transactions; }
            set
            {
                // For a List, Equals is reference equality, so only the same instance counts as
                // unchanged.
                if (Equals(value, transactions)) return;
                transactions = value;
                NotifyOfPropertyChange(() => Transactions);
            }
        }

        public void SelectionChanged(SelectionChangedEventArgs args)
        {
            // The Guid is read through dynamic, so the bound item type must expose a Guid member,
            // or binding throws at run time. UnselectAll raises SelectionChanged again with
            // nothing added, and this count check ignores that call. Clearing the selection lets
            // the same row be picked again.
            if (args.AddedItems.Count > 0)
            {
                var handler = Display;
                if (handler != null)
                    handler(((dynamic) args.AddedItems[0]).Guid);

                ((ListView) args.Source).UnselectAll();
            }

        }

        /// <summary>
        /// canShowValue, not the ShowValue toggle, decides whether value columns may appear.
        /// BuildDocument narrows this further to customers with a priced line.
        /// </summary>
        public void PrintCustomer(StockTransactionTotalWrapper customer)
        {
            var document = BuildDocument(customer, canShowValue);

            var pp = new PrintPreview();
            pp.Show(document, System.Printing.PageOrientation.Portrait,true);
        }

        /// <summary>
        /// Exports the same portrait document that PrintCustomer previews.
        /// </summary>
        public void ExportCustomer(StockTransactionTotalWrapper customer)
        {
            var document = BuildDocument(customer, canShowValue);
            Exporter.Export(document, System.Printing.PageOrientation.Portrait);
        }

        /// <summary>
        /// Requires the customer's total to have a Contact, whose Name and Currency are read
        /// directly. The heading is 14-point type: farm name, kind and dates on one line, and the
        /// contact name on the next.
        /// </summary>
        private FlowDocument BuildDocument(StockTransactionTotalWrapper customer, bool showValue)
        {
            var document = new FlowDocument() { FontSize = 11 };

            var pg = new Paragraph() { FontSize = 14 };
            var txt = Receipts ? " Receipt  " : " Despatch  ";
            // Only the date parts are compared, so for a single day just that date is printed
            // instead of a range.
            if (fromDate.Date != toDate.Date)
                txt = txt + fromDate.Date.ToShortDateString() + " - " + toDate.Date.ToShortDateString();
            else
                txt += fromDate.Date.ToShortDateString();
            pg.Inlines.Add(new Run(FarmConfiguration.Name+txt));
            pg.Inlines.Add(new LineBreak());
            pg.Inlines.Add(new Run(customer.StockTransactionTotal.Contact.Name));
            document.Blocks.Add(pg);

            // These flags decide which optional columns appear in both tables, so both tables are
            // built from one scan of every line.
            bool hasCodes = false;
            bool hasGrades = false;
            bool hasPrice = false;
            foreach (var txn in customer.StockTransactionTotal.Transactions)
            {
                foreach (var sm in txn.Totals)
                {
                    // Only UnitValue is checked for a price. Grade prices alone do not set
                    // hasPrice.
                    if (!hasPrice && sm.UnitValue > 0)
                        hasPrice = true;
                    if (!hasCodes && !string.IsNullOrWhiteSpace(sm.ProductCode))
                        hasCodes = true;
                    if (!hasGrades)
                    {
                        if (sm.Grade1Quantity > 0 || sm.Grade2Quantity > 0 || sm.Grade3Quantity > 0 || sm.GradeRejectQuantity > 0)
                            hasGrades = true;
                    }

                    // Stops early once codes, grades and a price have all been found.
                    if (hasCodes && hasGrades && hasPrice)
                        break;
                }
                // Leaves the outer loop too, once all three flags are set.
                if (hasCodes && hasGrades && hasPrice)
                    break;
            }
            // Value columns appear only when they are allowed and at least one line has a positive
            // unit value.
            showValue = showValue && hasPrice;

            // The line-by-line transactions table comes first, then the per-product totals table,
            // with the same column choices.
            BuildTransactions(document, customer.StockTransactionTotal.Transactions, customer.StockTransactionTotal.Contact, showValue, hasGrades, hasCodes);
            BuildTotals(document, customer.StockTransactionTotal.ProductTotals, customer.StockTransactionTotal.Contact.Currency, customer.StockTransactionTotal.Weight, showValue, hasGrades, hasCodes);

            return document;
        }

        /// <summary>
        /// One row per ProductTotal, showing crates, units, weight, optional value and optional
        /// grade quantities, followed by a bold totals row. The table has twelve fixed columns.
        /// Header cells that are not needed are padded with empty cells, so the grade headers keep
        /// their positions.
        /// </summary>
        private void BuildTotals(FlowDocument doc, List<ProductTotal> list, string c, decimal weight, bool showValue, bool hasGrades, bool hasCodes)
        {
            var table = new Table();
            doc.Blocks.Add(table);

            table.CellSpacing = 0;

            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());

            var rows = new TableRowGroup();
            table.RowGroups.Add(rows);

            var row = new TableRow();
            // The product header spans two columns, matching the product cell in each data row.
            row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_PRODUCT")))) { ColumnSpan = 2 }.ApplyFirstColumnHeaderBorder());
            if (hasCodes)
                row.Cells.Add(new TableCell(new Paragraph(new Run("Code"))).ApplyHeaderBorder());

            row.Cells.Add(new TableCell(new Paragraph(new Run("Crates"))).ApplyHeaderBorder());
            row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_UNITS")))).ApplyHeaderBorder());
            row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_WEIGHT")))).ApplyHeaderBorder());
            if (showValue)
                row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_VALUE")))).ApplyHeaderBorder());
            else
                row.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))));

            if (hasGrades)
            {
                row.Cells.Add(new TableCell(new Paragraph(new Run("Grade 1"))).ApplyHeaderBorder());
                row.Cells.Add(new TableCell(new Paragraph(new Run("Grade 2"))).ApplyHeaderBorder());
                row.Cells.Add(new TableCell(new Paragraph(new Run("Grade 3"))).ApplyHeaderBorder());
                row.Cells.Add(new TableCell(new Paragraph(new Run("Reject"))).ApplyHeaderBorder());
            }
            else
            {
                row.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))));
                row.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))));
                row.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))));
                row.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))));
        }
            rows.Rows.Add(row);

            // Running sums for the footer. totalValue gains each row's t.
            decimal grade1 = 0;
            decimal grade2 = 0;
            decimal grade3 = 0;
            decimal reject = 0;
            decimal totalValue = 0;

            foreach (var productTotal in list)
            {
                var trow = new TableRow();
                trow.Cells.Add(new TableCell(new Paragraph(new Run(productTotal.ProductName))) { ColumnSpan = 2 }.ApplyLeftOnlyBorder());
                if (hasCodes)
                    trow.Cells.Add(new TableCell(new Paragraph(new Run(productTotal.ProductCode))).ApplyLeftOnlyBorder());

                // Crates are shown with no decimals. Units use "N", which applies the culture's
                // default number of decimal places.
                trow.Cells.Add(new TableCell(new Paragraph(new Run(productTotal.CrateQuantity.ToString("N0")))){TextAlignment = TextAlignment.Right}.ApplyLeftOnlyBorder());
                trow.Cells.Add(new TableCell(new Paragraph(new Run(productTotal.Quantity.ToString("N")))) { TextAlignment = TextAlignment.Right }.ApplyLeftOnlyBorder());
                // The weight cell has half-width borders on its left and right sides only.
                trow.Cells.Add(new TableCell(new Paragraph(new Run(productTotal.Weight.ToWeightString()))) { TextAlignment = TextAlignment.Right }.ApplyBorder(.5, 0, .5, 0));

                decimal t = 0;
                if (hasGrades)
                {
                    grade1 += productTotal.Grade1Quantity;
                    grade2 += productTotal.Grade2Quantity;
                    grade3 += (decimal)productTotal.Grade3Quantity;
                    reject += productTotal.GradeRejectQuantity;
                    // The grade value adds grades 1 to 3 only. Reject carries no value, just as
                    // reject rows are priced at 0 in the transactions table.
                    t = productTotal.Grade1TotalValue + productTotal.Grade2TotalValue + productTotal.Grade3TotalValue;
                    // When values are hidden, the cell is still added, empty, so the grade cells
                    // after it stay in place.
                    trow.Cells.Add(new TableCell(new Paragraph(new Run(!showValue ? string.Empty : Locale.Current.Format("{0:C2}", c, t)))) { TextAlignment = TextAlignment.Right }.ApplyLeftOnlyBorder());
                    trow.Cells.Add(new TableCell(new Paragraph(new Run(productTotal.Grade1Quantity.ToString()))) { TextAlignment = TextAlignment.Right }.ApplyRightOnlyBorder());
                    trow.Cells.Add(new TableCell(new Paragraph(new Run(productTotal.Grade2Quantity.ToString()))) { TextAlignment = TextAlignment.Right }.ApplyRightOnlyBorder());
                    trow.Cells.Add(new TableCell(new Paragraph(new Run(productTotal.Grade3Quantity.ToString()))) { TextAlignment = TextAlignment.Right }.ApplyRightOnlyBorder());
                    trow.Cells.Add(new TableCell(new Paragraph(new Run(productTotal.GradeRejectQuantity.ToString()))) { TextAlignment = TextAlignment.Right }.ApplyRightOnlyBorder());
                }
                else if (showValue)
                {
                    // If TotalValue is 0, the value is Quantity × ProductPrice. For example, 10 ×
                    // 2.5 gives 25. Otherwise TotalValue is used as is.
                    t = productTotal.TotalValue == 0 ? (productTotal.Quantity * productTotal.ProductPrice) : productTotal.TotalValue;
                    trow.Cells.Add(new TableCell(new Paragraph(new Run(!showValue ? string.Empty : Locale.Current.Format("{0:C2}", c, t)))) { TextAlignment = TextAlignment.Right }.ApplyRightOnlyBorder());
                }

                rows.Rows.Add(trow);
                // t stays 0 when neither grades nor values are shown, so totalValue then adds up
                // to 0.
                totalValue += t;
            }

            var totals = new TableRow();
            // The label spans product (two columns), crates and units, which is 4 columns, or 5
            // when there is a code column. This puts the weight total under the Weight header.
            totals.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_TOTAL")))) { FontWeight = FontWeights.Bold, ColumnSpan = hasCodes ? 5 : 4 }.ApplyBorder(.5, 1, 0, 1));
            // The weight total gets a full right border only when it is the last cell in the row,
            // that is, with no value or grade cells after it.
            totals.Cells.Add(new TableCell(new Paragraph(new Run(weight.ToWeightString())))
                                               {TextAlignment = TextAlignment.Right}.ApplyBorder(.5, 1,
                                                                                                 hasGrades || showValue
                                                                                                     ? 0
                                                                                                     : 1, 1));

            if (hasGrades)
            { 
                // The value total is bold, or empty when values are hidden. The grade sums follow
                // in header order.
                totals.Cells.Add(new TableCell(new Paragraph(new Run(!showValue ? string.Empty : Locale.Current.Format("{0:C2}", c, totalValue)))) { FontWeight = FontWeights.Bold, TextAlignment = TextAlignment.Right }.ApplyBorder(.5, 1, 0, 1));
                totals.Cells.Add(new TableCell(new Paragraph(new Run(grade1.ToString()))) { TextAlignment = TextAlignment.Right }.ApplyBorder(.5, 1, 0, 1));
                totals.Cells.Add(new TableCell(new Paragraph(new Run(grade2.ToString()))) { TextAlignment = TextAlignment.Right }.ApplyBorder(.5, 1, 0, 1));
                totals.Cells.Add(new TableCell(new Paragraph(new Run(grade3.ToString()))) { TextAlignment = TextAlignment.Right }.ApplyBorder(.5, 1, 0, 1));
                // The reject total closes the row's right edge with a half-width border.
                totals.Cells.Add(new TableCell(new Paragraph(new Run(reject.ToString()))) { TextAlignment = TextAlignment.Right }.ApplyBorder(.5, 1, 0.5, 1));
            }
            else if (showValue)
            {
                totals.Cells.Add(new TableCell(new Paragraph(new Run(!showValue ? string.Empty : Locale.Current.Format("{0:C2}", c, totalValue)))) { FontWeight = FontWeights.Bold, TextAlignment = TextAlignment.Right }.ApplyBorder(.5, 1, .5, 1));
            }
            rows.Rows.Add(totals);
        }

        /// <summary>
        /// One row per ungraded docket line, or one row per graded portion of a line. Date and
        /// docket appear only on the first printed row of each transaction. The column count is
        /// built to match the header cells, with product counted twice because it spans two
        /// columns. With codes, grades and values that is 4 + 1 + 1 + 2 + 3 = 11.
        /// </summary>
        private void BuildTransactions(FlowDocument doc, List<StockTransactionData> stockTransactionDatas, ContactData contact, bool value, bool hasgrades, bool hasCodes)
        {
            var table = new Table();
            doc.Blocks.Add(table);

            table.CellSpacing = 0;

            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            if (hasCodes)
                table.Columns.Add(new TableColumn());
            if (hasgrades)
                table.Columns.Add(new TableColumn());
   
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            if (value)
            {
                table.Columns.Add(new TableColumn());
                table.Columns.Add(new TableColumn());
                table.Columns.Add(new TableColumn());
            }
            var rows = new TableRowGroup();

            // Two units of left and right padding, shared by every header cell. BuildRow uses the
            // same value for data cells.
            var padding = new Thickness(2, 0, 2, 0);

            table.RowGroups.Add(rows);

            var row = new TableRow();
            row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_DATE")))){Padding = padding}.ApplyFirstColumnHeaderBorder());
            row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_DOCKET")))) { Padding = padding }.ApplyHeaderBorder());
            row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_PRODUCT")))) { ColumnSpan = 2, Padding = padding }.ApplyHeaderBorder());
            if (hasCodes)
                row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_CODE"))))  { Padding = padding }.ApplyHeaderBorder());
            if (hasgrades)
                row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_GRADE"))))  { Padding = padding }.ApplyHeaderBorder());
            row.Cells.Add(new TableCell(new Paragraph(new Run("Crates"))) { Padding = padding }.ApplyHeaderBorder());
            row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_UNITS"))))  { Padding = padding }.ApplyHeaderBorder());
            if (value)
            {
                row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_UNITPRICE"))))  { Padding = padding }.ApplyHeaderBorder());
                row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_VALUE"))))  { Padding = padding }.ApplyHeaderBorder());
                row.Cells.Add(new TableCell(new Paragraph(new Run("Total Value")))  { Padding = padding }.ApplyHeaderBorder());
            }
            rows.Rows.Add(row);

            var firsttransaction = true;
            // Currency falls back in order: the transaction's own currency, then the contact's,
            // then the farm configuration's.
            var currency = contact.Currency ?? FarmConfiguration.Currency;
            var totals = new Dictionary<string,decimal>();

            foreach (var txn in stockTransactionDatas)
            {
                var transactionCurrency = txn.Currency ?? currency;

                // Each currency gets its key before the first += on it. Indexing a missing key
                // with += would throw.
                if (!totals.ContainsKey( transactionCurrency ))
                    totals[transactionCurrency]= 0M;

                foreach (var d in txn.Totals)
                {
                    // Lines with zero quantity print nothing, even if they carry grade quantities.
                    if (d.Quantity == 0)
                        continue;

                    // An ungraded line gives a single row with an empty grade label, priced at the
                    // line's own UnitValue.
                    if (d.Grade1Quantity == 0 && d.Grade2Quantity == 0 && d.Grade3Quantity == 0 &&
                        d.GradeRejectQuantity == 0)
                    {
                        BuildRow(value, ref firsttransaction, txn, hasCodes, d, hasgrades, transactionCurrency, rows,
                            string.Empty, d.Quantity, d.UnitValue);
                        totals[transactionCurrency] += d.UnitValue * d.Quantity;
                    }
                    else
                    {
                        // A graded line gives one row per grade with a positive quantity, each at
                        // that grade's price. Reject rows are priced at 0. For example, grade 1 of
                        // 40 and reject of 5 give two rows.
                        if (d.Grade1Quantity > 0)
                            BuildRow(value, ref firsttransaction, txn, hasCodes, d, hasgrades, transactionCurrency, rows, "Grade 1",
                                d.Grade1Quantity, d.Grade1Price);
                        if (d.Grade2Quantity > 0)
                            BuildRow(value, ref firsttransaction, txn, hasCodes, d, hasgrades, transactionCurrency, rows, "Grade 2",
                                d.Grade2Quantity, d.Grade2Price);
                        if (d.Grade3Quantity > 0)
                            BuildRow(value, ref firsttransaction, txn, hasCodes, d, hasgrades, transactionCurrency, rows, "Grade 3",
                                d.Grade3Quantity, d.Grade3Price);
                        if (d.GradeRejectQuantity > 0)
                            BuildRow(value, ref firsttransaction, txn, hasCodes, d, hasgrades, transactionCurrency, rows, "Reject",
                                d.GradeRejectQuantity, 0);
                        totals[transactionCurrency] += d.GetGradeValue();
                    }
                }
                // Reset after each transaction, so the next transaction's first printed row shows
                // its date and docket.
                firsttransaction = true;
            }

            // A closing row that spans every column. Its bottom border finishes the table and its
            // side borders continue the edges.
            var overridetotalrow = new TableRow();

            overridetotalrow.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty)))
            {
                ColumnSpan = table.Columns.Count,
                BorderBrush = System.Windows.Media.Brushes.SlateGray,
                BorderThickness = new Thickness(0.5, 0, 0.5, 1.0),
                Padding = new Thickness(2, 2, 2, 2)
            });
            rows.Rows.Add(overridetotalrow);

        }

        /// <summary>
        /// newTransaction is passed by ref and cleared after the row is added. Later rows of the
        /// same transaction then leave date, docket and transaction value blank.
        /// </summary>
        private static void BuildRow(bool value, ref bool newTransaction, StockTransactionData txn, bool hasCodes, StockTransactionTotalData d, bool hasgrades,
            string c, TableRowGroup rows, string grade, decimal quantity, decimal unitValue)
        {
            var padding = new Thickness(2, 0, 2, 0);

            var trow = new TableRow();
            trow.Cells.Add(new TableCell(new Paragraph(new Run(newTransaction ? txn.Date.ToShortDateString() : string.Empty))){Padding = padding}.ApplyLeftOnlyBorder());
            trow.Cells.Add(new TableCell(new Paragraph(new Run(newTransaction ? txn.Reference : string.Empty))) { Padding = padding });
            trow.Cells.Add(new TableCell(new Paragraph(new Run(d.ProductName))) { ColumnSpan = 2, Padding = padding });
            if (hasCodes)
                trow.Cells.Add(new TableCell(new Paragraph(new Run(d.ProductCode))) { Padding = padding });
            if (hasgrades)
                trow.Cells.Add(new TableCell(new Paragraph(new Run(grade))) { Padding = padding });
            // Crates are printed with the plain ToString format, unlike the N0 used in the totals
            // table.
            trow.Cells.Add(new TableCell(new Paragraph(new Run(d.CrateQuantity.ToString()))) { Padding = padding });
            var q = new TableCell(new Paragraph(new Run(quantity.ToString("N")))) { TextAlignment = TextAlignment.Right, Padding = padding };
            // When no value columns follow, the quantity cell is the last in the row and takes the
            // right border.
            if (!value)
                q.ApplyRightOnlyBorder();
            trow.Cells.Add(q);
            if (value)
            {
                // The unit price is shown to four decimals and the line value to two, both in
                // currency c. For example, 12.5 units at 0.8 give 10.00.
                trow.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.Format("{0:C4}", c,unitValue)))) { TextAlignment = TextAlignment.Right, Padding = padding });
                trow.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.Format("{0:C2}", c, unitValue * quantity)))) { TextAlignment = TextAlignment.Right, Padding = padding });
                // The transaction's stored total is printed once, on its first row, and only when
                // Value has a value. This cell carries the right border.
                trow.Cells.Add(new TableCell(new Paragraph(new Run(!newTransaction || !txn.Value.HasValue ? string.Empty : Locale.Current.Format("{0:C2}", c,txn.Value)))) { TextAlignment = TextAlignment.Right, Padding = padding }.ApplyRightOnlyBorder());
            }

            rows.Rows.Add(trow);
            newTransaction = false;
        }
    }
}
