/*
 * Keeps a stock overview screen in step with the user's choices and builds the table it shows. The
 * user picks a "from" stock take and either views current stock or picks a later "to" stock take.
 * Load passes that choice to the ShowCurrentStock or StockSelected handler, and the caller answers
 * through Show with the opening stock, the in and out transactions, the closing stock and the
 * products. Refresh builds a DataMatrix of dynamic rows on a background task, with a running
 * weight balance, an estimated row, a counted row and a difference row. It then publishes
 * StockMatrix and a printable FlowDocument on the UI thread. Changing ViewOption rebuilds from the
 * stored inputs, and clicking a row raises Display or DisplayStockTake.
 */
using Caliburn.Micro;
using ValreTra.FarmManager.Controls;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Printing;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Windows.Documents;
using System.Printing;
using System.Threading;
using System.Threading.Tasks;

namespace ValreTra.FarmManager.Stock.Views
{
	public class StockOverviewViewModel : ViewModelBase, IStockOverviewView
	{
		#region Private fields
		private DataMatrix stockMatrix;
		private List<StockData> stockTakes;
		private readonly ObservableCollection<StockData> toStockTakes = new ObservableCollection<StockData>();
		private StockData selectedFromStockTake;
		private StockData selectedtoStockTake;
		/// <summary>
		/// Live state of the current-stock toggle; it changes as the user edits and feeds CanLoad.
		/// </summary>
		private bool showingCurrentStock;
		private ProductViewOption viewOption;
		/// <summary>
		/// Snapshot of showingCurrentStock taken by Load, together with showingFromStock and
		/// showingToStock, so GetCanLoad can tell whether the current selection differs from what
		/// is on screen.
		/// </summary>
		private bool isShowingCurrentStock;
		private StockData showingFromStock;
		private StockData showingToStock;
		private object selectedItem;
		/// <summary>
		/// The last inputs passed to Show are kept here so a ViewOption change can rebuild the
		/// matrix without asking the caller again.
		/// </summary>
		private StockData openingStock;
		private List<StockTransactionData> stockInTransactions;
		private List<StockTransactionData> stockOutTransactions;
		private StockData closingStock;
		private List<ProductData> products;
		/// <summary>
		/// Stays null until the first Refresh continuation runs; CanPrint and Print depend on it.
		/// </summary>
		private FlowDocument document;
		private int selectedItemIndex;
		#endregion

		#region Constructor
		public StockOverviewViewModel()
		{
            // Only these two options are offered. Refresh compares viewOption with
            // ProductViewOptions.Crates alone, so any other value, including the initial one, is
            // rendered in units.
            ViewOptions = new List<ProductViewOption>() { ProductViewOptions.Punnets, ProductViewOptions.Crates };
        }
        #endregion

        #region Properties
        public ProductViewOption ViewOption
        {
            get
            {
                return viewOption;
            }
            set
            {
                // Without this guard, setting the same value would rebuild the matrix and raise
                // ViewOptionChanged again.
                if (Equals(value, viewOption))
                {
                    return;
                }

                viewOption = value;
                NotifyOfPropertyChange(() => ViewOption);

                // Rebuilds from the stored inputs; Refresh returns at once if Show has not yet
                // supplied products.
                Refresh(openingStock, stockInTransactions, stockOutTransactions, closingStock, products);

                var handler = ViewOptionChanged;
                if (handler != null)
                {
                    // Tells the owner about the change. SetViewOption is the way to push a value
                    // back in without triggering another rebuild or event.
                    handler(viewOption);
                }
            }
        }
        public List<ProductViewOption> ViewOptions { get; set; }
        #endregion

        #region Methods
        public override void Show()
        {
			// Reset the selected index

			SelectedItemIndex = -1;
			shell.ResetContentPanel(true);
            shell.ShowInContentPanel(this, true);
        }

		public override string Title => "Stock";

		public bool ShowingCurrentStock
		{
			get { return showingCurrentStock;}
			set
			{
				if (value.Equals(showingCurrentStock))
					return;

				showingCurrentStock = value;
				NotifyOfPropertyChange(() => ShowingCurrentStock);

				// Current-stock mode uses only the From stock take, so any To choice is dropped
				// when the mode changes.
				SelectedToStockTake = null;
				NotifyOfPropertyChange(() => CanLoad);
				NotifyOfPropertyChange(() => NotShowingCurrentStock);
			}
		}

		/// <summary>
		/// Always the inverse of ShowingCurrentStock; its change notification is raised from that
		/// setter.
		/// </summary>
		public bool NotShowingCurrentStock
		{
			get => !showingCurrentStock;
			set {}
		}

		public List<StockData> StockTakes
		{
			get { return stockTakes; }
			set
			{
				if (Equals(value, stockTakes))
					return;

				stockTakes = value;
				NotifyOfPropertyChange(() => StockTakes);
			}
		}

		public ObservableCollection<StockData> ToStockTakes => toStockTakes;

		public StockData SelectedFromStockTake
		{
			get { return selectedFromStockTake; }
			set
			{
				if (Equals(value, selectedFromStockTake))
					return;

				selectedFromStockTake = value;
				NotifyOfPropertyChange(() => SelectedFromStockTake);
				NotifyOfPropertyChange(() => CanLoad);

				// Captured before ToStockTakes is cleared so the choice can be restored if it is
				// still valid after the rebuild.
				var currentSelection = SelectedToStockTake;
				ToStockTakes.Clear();

				if (selectedFromStockTake != null)
				{
					// Get the stock takes that were recorded after the one selected

					var newer = StockTakes.Where(st => st.Date > selectedFromStockTake.Date ||
					                                   (st.Date == selectedFromStockTake.Date &&
					                                    selectedFromStockTake.StartOfDay && !st.StartOfDay));

					// Candidates keep the order they have in StockTakes.
					foreach (var st in newer)
						ToStockTakes.Add(st);
				}

				// Keep the current selection if possible

				if (currentSelection != null && ToStockTakes.Contains(currentSelection))
					SelectedToStockTake = currentSelection;
			}
		}

		public StockData SelectedToStockTake
		{
			get { return selectedtoStockTake; }
			set
			{
				if (Equals(value, selectedtoStockTake))
					return;

				selectedtoStockTake = value;
				NotifyOfPropertyChange(() => SelectedToStockTake);
				NotifyOfPropertyChange(() => CanLoad);
			}
		}

        public bool CanLoad => GetCanLoad();

        public void Load()
		{
			// The snapshot is taken first so the CanLoad notification below turns false until the
			// user changes something.
			isShowingCurrentStock = showingCurrentStock;
			showingFromStock = SelectedFromStockTake;
			showingToStock = SelectedToStockTake;

			NotifyOfPropertyChange(() => CanLoad);

			// Current stock needs only From, and a range needs both ends. Any other combination
			// does nothing.
			if (isShowingCurrentStock && showingFromStock != null)
			{
				DoShowCurrentStock(showingFromStock);
			}
			else if (!isShowingCurrentStock && showingFromStock != null && showingToStock != null)
			{
				DoShowStock(showingFromStock, showingToStock);
			}
		}

		private bool GetCanLoad()
		{
			// && binds tighter than ||, so this reads (current mode with From) or (range mode with
			// From and To). If neither holds, false is returned.
			if (showingCurrentStock && SelectedFromStockTake != null ||
			    !showingCurrentStock && SelectedFromStockTake != null && SelectedToStockTake != null)
			{
				// Check whether either is different from what is currently displayed

				if (isShowingCurrentStock != showingCurrentStock)
					return true;

				if (!ReferenceEquals(showingFromStock, SelectedFromStockTake))
					return true;

				if (!ReferenceEquals(showingToStock, SelectedToStockTake))
					return true;
			}

			return false;
		}

		public DataMatrix StockMatrix
		{
			get { return stockMatrix; }
			set
			{
				if (Equals(value, stockMatrix))
					return;

				stockMatrix = value;
				NotifyOfPropertyChange(() => StockMatrix);
			}
		}

		public void StockTake()
		{
            Navigator.Go("Stock/StockTake/Show");
		}

		public void Despatch()
		{
            Navigator.Go("Stock/AddDispatch/Start");
		}

		public void SetViewOption(ProductViewOption viewOption)
		{
			// Sets the field and notifies without calling Refresh or ViewOptionChanged, so an
			// owner can sync the option without a feedback loop.
			this.viewOption = viewOption;
			NotifyOfPropertyChange(() => ViewOption);
		}

		public Action<ProductViewOption> ViewOptionChanged { get; set; }

		public Action<StockTransactionData> Display { get; set; }

		public void Show(StockData openingStock, List<StockTransactionData> stockInTransactions,
			List<StockTransactionData> stockOutTransactions, StockData closingStock, List<ProductData> products)
		{
			// These are stored so a later ViewOption change can call Refresh with the same data.
			this.openingStock = openingStock;
			this.stockInTransactions = stockInTransactions;
			this.stockOutTransactions = stockOutTransactions;
			this.closingStock = closingStock;
			this.products = products;

            Refresh(openingStock, stockInTransactions, stockOutTransactions, closingStock, products);
		}

		private void Refresh(StockData openingStock, List<StockTransactionData> stockInTransactions, List<StockTransactionData> stockOutTransactions, StockData closingStock, List<ProductData> products)
		{
			// With no products nothing is built, and the previous StockMatrix and document stay in
			// place.
			if (products == null)
			{
				return;
			}

            Task.Factory.StartNew<DataMatrix>(() =>
			{
				// Reads the field rather than a parameter, so the crate mode is whatever
				// viewOption holds when the task runs.
				var crate = viewOption == ProductViewOptions.Crates;

				var matrix = new DataMatrix();

				var items = new List<dynamic>();
				var columnLookup = new Dictionary<Guid, MatrixColumn>();
				var columns = new List<MatrixColumn>();

				// Products without a column yet. Each row builder removes a product the first time
				// it has a positive quantity, so each product's column is created only once.
				var unusedProducts = products.Select(p => p.Guid).ToList();
				// ToDictionary throws if two products share a Guid.
				var productLookup = products.ToDictionary(p => p.Guid);

				// The lists are attached before they are filled, so the rows and columns added
				// below end up in the matrix.
				matrix.Columns = columns;
				matrix.Rows = items;

				columns.Add(new MatrixColumn{ Name = "Name", Path = "Description"});
				columns.Add(new MatrixColumn {Name = "Date", Path = "Date", StringFormat = "d"});
				// The format puts a sign on both branches, e.g. 12.5 prints "+12.5" and -3 prints
				// "-3".
				columns.Add(new MatrixColumn {Name = FarmConfiguration.WeightUnit.ToString(), Path = "Weight", StringFormat = "+0.##;-0.##"});

				// Running weight: the opening stock weight, plus each stock-in weight, minus each
				// stock-out weight.
				decimal balance = 0;
				var productTotals = new Dictionary<Guid, decimal>();

				if (openingStock != null)
				{
					BuildRow(openingStock, products, items, ref balance, unusedProducts, columnLookup, productTotals, productLookup, crate);
				}

				// Row order is fixed: opening stock, all stock-ins, all stock-outs, Estimated, the
				// counted closing stock, then Difference.
				if (stockInTransactions != null)
				{
					foreach (var sti in stockInTransactions)
					{
						BuildRow(sti, products, items, ref balance, unusedProducts, columnLookup, productTotals, true, productLookup, crate);
					}
				}

				if (stockOutTransactions != null)
				{
					foreach (var sti in stockOutTransactions)
					{
						BuildRow(sti, products, items, ref balance, unusedProducts, columnLookup, productTotals, false, productLookup, crate);
					}
				}

				// The Estimated row appears only when some product had a positive quantity in the
				// opening stock or a transaction.
				if (productTotals.Count > 0)
				{
					AddTotalsRow(productTotals, items, balance, productLookup, crate);
				}

				if (closingStock != null)
				{
					// Must run after the totals are complete, because the Difference row subtracts
					// them from the counted quantities.
					BuildFooter(closingStock, products, items, ref balance, unusedProducts, columnLookup, productTotals, productLookup, crate);
				}

				// Just add the products that were used

				foreach (var p in products)
				{
					MatrixColumn col;
					if (columnLookup.TryGetValue(p.Guid, out col))
						columns.Add(col);
				}

				return matrix;

			}).ContinueWith(tsk =>
			{
				// The continuation runs on the synchronization context captured when Refresh was
				// called, so Refresh must be called from the UI thread. tsk.Result rethrows any
				// exception from the build here, wrapped in an AggregateException.
				StockMatrix = tsk.Result;
				document = BuildDocument(tsk.Result);
				NotifyOfPropertyChange(() => CanPrint);
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		/// <summary>
		/// Weight is the final running balance and each cell is the net product quantity. Example:
		/// opening 10, in 5, out 3 gives 12. Record is null, so selecting this row opens nothing.
		/// </summary>
		private void AddTotalsRow(Dictionary<Guid, decimal> productTotals, List<dynamic> items, decimal balance, Dictionary<Guid, ProductData> productLookup, bool crate)
		{
			dynamic row = new ExpandoObject();
			items.Add(row);

			row.Description = "Estimated";
			row.Date = DateTime.Now;
			row.Weight = balance;
			row.Balance = null;
			row.Record = null;

			foreach (var kvp in productTotals)
			{
				var product = productLookup[kvp.Key];

				((IDictionary<string, object>)row)[kvp.Key.ToString()] = GetQuantityString(product, kvp.Value, crate);
			}
		}

		private void BuildRow(StockTransactionData stockTransactionData, List<ProductData> products,
			List<dynamic> items, ref decimal balance, List<Guid> unusedProducts, Dictionary<Guid, MatrixColumn> columnLookup,
			Dictionary<Guid, decimal> productTotals, bool add, Dictionary<Guid, ProductData> productLookup, bool crate)
		{
			dynamic row = new ExpandoObject();
			items.Add(row);

			row.Record = stockTransactionData;
			// Contact reference, a space, then the transaction reference. Without a contact, the
			// text starts with a space.
			row.Description = $"{(stockTransactionData.Contact != null ? stockTransactionData.Contact.Reference : String.Empty)} {stockTransactionData.Reference}";
			row.Date = stockTransactionData.Date;
			row.Weight = add ? stockTransactionData.Weight : stockTransactionData.Weight.ToNegative();

			if (add)
				balance += stockTransactionData.Weight;
			else
				balance -= stockTransactionData.Weight;

			row.Balance = balance;

			// ToLookup plus First keeps only the first total when a transaction lists a product
			// more than once, where ToDictionary would throw.
			var totals = stockTransactionData.Totals.ToLookup(ttl => ttl.ProductGuid).ToDictionary(l => l.Key, v => v.First());

			foreach (var p in products)
			{
				StockTransactionTotalData total;

				// Zero or negative quantities count as absent: the cell is null, no column is
				// created, and the totals are untouched.
				if (totals.TryGetValue(p.Guid, out total) && total.Quantity > 0)
				{
					((IDictionary<string, object>)row)[p.Guid.ToString()] = GetQuantityString(p, total.Quantity, crate, negate: !add);

					if (unusedProducts.Contains(p.Guid))
					{
						unusedProducts.Remove(p.Guid);
						var col = new MatrixColumn();
						col.Name = p.Name;

						// Example: in crate mode, a product with a crate quantity of 12 gets the
						// column name "Name -x12".
						if (crate && p.HasCrate)
						{
							if (p.CrateQuantity.GetValueOrDefault(0) > 0)
							{
								col.Name += " -x" + p.CrateQuantity.ToString();
							}
						}

						col.Path = p.Guid.ToString();
						columnLookup[p.Guid] = col;
					}

					if (productTotals != null)
					{
						decimal currentTotal;
						if (!productTotals.TryGetValue(p.Guid, out currentTotal))
							currentTotal = 0;

						// Stock-out quantities are subtracted, so a product that comes in 3 and
						// goes out 3 keeps a total of 0 and still shows in the Difference row.
						productTotals[p.Guid] = add
							? currentTotal + total.Quantity
							: currentTotal - total.Quantity;
					}
				}
				else
				{
					((IDictionary<string, object>)row)[p.Guid.ToString()] = null;
				}
			}
		}

		/// <summary>
		/// Adds two rows: the counted closing stock, then Difference, which is counted minus
		/// estimated. Example: a counted weight of 100 against a balance of 95 gives +5. The
		/// balance itself is not changed.
		/// </summary>
		private void BuildFooter(StockData stock, List<ProductData> products, List<dynamic> items, ref decimal balance,
			List<Guid> unusedProducts, Dictionary<Guid, MatrixColumn> columnLookup, Dictionary<Guid, decimal> productTotals, Dictionary<Guid, ProductData> productLookup, bool crate)
		{
			dynamic row = new ExpandoObject();
			items.Add(row);
			row.Description = "Stock " + stock.Display;
			row.Date = stock.Date;
			row.Weight = stock.Weight;
			row.Balance = null;
			row.Record = stock;

			dynamic row2 = new ExpandoObject();
			items.Add(row2);
			row2.Record = null;
			row2.Description = "Difference";
			row2.Date = stock.Date;
			row2.Weight = stock.Weight - balance;
			row2.Balance = null;

			// ToDictionary throws if a stock take holds two details for the same product.
			var details = stock.Details.ToDictionary(d => d.ProductGuid);

			foreach (var p in products)
			{
				StockDetailData detail;
				decimal stockTakeQuantity = 0;

				if (details.TryGetValue(p.Guid, out detail) && detail.Quantity > 0)
				{
					((IDictionary<string, object>)row)[p.Guid.ToString()] = GetQuantityString(p, detail.Quantity, crate);
					stockTakeQuantity = detail.Quantity;

					if (unusedProducts.Contains(p.Guid))
					{
						unusedProducts.Remove(p.Guid);
						var col = new MatrixColumn();
						col.Name = p.Name;

						if (crate && p.HasCrate)
						{
							if (p.CrateQuantity.GetValueOrDefault(0) > 0)
							{
								col.Name += " -x" + p.CrateQuantity.ToString();
							}
						}

						col.Path = p.Guid.ToString();
						columnLookup[p.Guid] = col;
					}
				}
				else
				{
					((IDictionary<string, object>)row)[p.Guid.ToString()] = null;
				}

				decimal currentAmount;
				// currentAmount is 0 when the product has no total. Example: estimated 12 and
				// counted 10 gives -2; estimated 4 and not counted gives -4.
				if (productTotals.TryGetValue(p.Guid, out currentAmount) || stockTakeQuantity > 0)
				{
					((IDictionary<string, object>)row2)[p.Guid.ToString()] = GetQuantityString(p, stockTakeQuantity - currentAmount, crate);
				}
				else
				{
					((IDictionary<string, object>)row2)[p.Guid.ToString()] = null;
				}
			}
		}

		/// <summary>
		/// Seeds the balance and product totals from the opening stock. Because balance starts at
		/// 0, the row's Balance equals the opening weight.
		/// </summary>
		private static void BuildRow(StockData stock, List<ProductData> products,
			List<dynamic> items, ref decimal balance, List<Guid> unusedProducts, Dictionary<Guid, MatrixColumn> columnLookup,
			Dictionary<Guid, decimal> productTotals, Dictionary<Guid, ProductData> productLookup, bool crate)
		{
			dynamic row = new ExpandoObject();
			items.Add(row);
			row.Description = "Stock " + stock.Display;
			row.Date = stock.Date;
			row.Weight = stock.Weight;
			row.Record = stock;

			balance += stock.Weight;
			row.Balance = balance;

			var details = stock.Details.ToDictionary(d => d.ProductGuid);

			foreach (var p in products)
			{
				StockDetailData detail;

				if (details.TryGetValue(p.Guid, out detail) && detail.Quantity > 0)
				{
					((IDictionary<string, object>)row)[p.Guid.ToString()] = GetQuantityString(p, detail.Quantity, crate);

					if (unusedProducts.Contains(p.Guid))
					{
						unusedProducts.Remove(p.Guid);
						var col = new MatrixColumn();
						col.Name = p.Name;

						if (crate && p.HasCrate)
						{
							if (p.CrateQuantity.GetValueOrDefault(0) > 0)
							{
								col.Name += " -x" + p.CrateQuantity.ToString();
							}
						}

						col.Path = p.Guid.ToString();
						columnLookup[p.Guid] = col;
					}

					if (productTotals != null)
					{
						decimal currentTotal;
						if (!productTotals.TryGetValue(p.Guid, out currentTotal))
							currentTotal = 0;

						productTotals[p.Guid] = currentTotal + detail.Quantity;
					}
				}
				else
				{
					((IDictionary<string, object>) row)[p.Guid.ToString()] = null;
				}
			}
		}

		private static string GetQuantityString(ProductData p, decimal quantity, bool crate, bool negate = false)
		{
			if (negate)
			{
				quantity = -quantity;
			}

			// Outside crate mode, or for products without crates, the quantity is shown as a plain
			// number.
			if (!crate || !p.HasCrate)
			{
				return quantity.ToString();
			}

			var crateQuantity = p.CrateQuantity.GetValueOrDefault(0);

			// A missing or zero crate quantity also falls back to a plain number, which avoids
			// dividing by zero below.
			if (crateQuantity == 0)
			{
				return quantity.ToString();
			}

			// Example: 30 with 12 per crate gives remainder 6 and 2 crates, printed "2(6)"; 24
			// prints "2". In C# the remainder takes the sign of quantity, so -30 gives remainder
			// -6 and -2 crates, and the remainder goes through ToPositiveNumber before it is
			// shown.
			var remainder = quantity % crateQuantity;
			var crates = (quantity - remainder) / crateQuantity;

			if (remainder != 0)
			{
				return $"{crates}({remainder.ToPositiveNumber()})";
			}

			return crates.ToString();
		}

		public Action<StockData, StockData> StockSelected { get; set; }

		public Action<StockData> ShowCurrentStock { get; set; }

		public Action<StockData> DisplayStockTake { get; set; }

		/// <summary>
		/// Entry point: selects current-stock mode and the first stock take, then loads it at once.
		/// openingStock must not be null, and an empty list loads nothing.
		/// </summary>
		public void Show(List<StockData> openingStock)
		{
			StockTakes = openingStock;
			ShowingCurrentStock = true;
			SelectedFromStockTake = StockTakes.FirstOrDefault();
			Load();
		}

		public int SelectedItemIndex
		{
			get { return selectedItemIndex; }
			set
			{
				if (value == selectedItemIndex) return;
				selectedItemIndex = value;
				NotifyOfPropertyChange(() => SelectedItemIndex);
			}
		}

		/// <summary>
		/// Rows are ExpandoObjects, and each row built here sets Record (null on the Estimated and
		/// Difference rows), so the dynamic Record access below is defined for them.
		/// </summary>
		public object SelectedItem
		{
			get => selectedItem;
			set
			{
				if (selectedItem == value)
					return;

				selectedItem = value;
				NotifyOfPropertyChange(() => SelectedItem);

				// We want the selection to be visible for a short while before navigating
				// NOTE: Must use tasks not Caliburn's coroutines as tasks conveniently handle threading and the UI thread
				dynamic item = selectedItem;
				// After 100 ms the index is reset to -1 on the UI thread. This happens whether or
				// not a handler is invoked.
				Task.Factory.StartNew(() => Thread.Sleep(100))
					.ContinueWith(t => SelectedItemIndex = -1, TaskScheduler.FromCurrentSynchronizationContext());

				if (item != null && item.Record != null)
				{
					// Transaction rows raise Display. Opening and closing stock rows carry a
					// StockData and raise DisplayStockTake.
					if (item.Record is StockTransactionData)
					{
						Display?.Invoke(item.Record);
					}
					else if (item.Record is StockData)
					{
						DisplayStockTake?.Invoke(item.Record);
					}
				}
			}
		}

		private void DoShowCurrentStock(StockData fromStock)
		{
			ShowCurrentStock?.Invoke(fromStock);
		}

		private void DoShowStock(StockData fromStock, StockData toStock)
		{
			StockSelected?.Invoke(fromStock, toStock);
		}
        #endregion

        #region Printing
        public bool CanPrint
        {
            // True once a Refresh has produced a document; the continuation raises the change
            // notification.
            get => document != null;
            set {}
        }
        #endregion

        #region Methods
        public void Print()
        {
            if (document == null)
            {
                return;
            }

            var preview = new PrintPreview();
            // The preview is always shown in landscape orientation.
            preview.Show(document, PageOrientation.Landscape, true);
        }
        #endregion

        #region Document building
        private FlowDocument BuildDocument(DataMatrix matrix)
        {
            // Create the document

            var document = new FlowDocument();
            document.FontSize = 11;

            // Add the title (The font size in the table is too small to do this)

            var titleParagraph = new Paragraph();
            // The title uses the option that is current when the continuation runs.
            titleParagraph.Inlines.Add(new Run(string.Format(FarmConfiguration.Name + " Stock Overview - {0}", viewOption.Name)));
            document.Blocks.Add(titleParagraph);

            // Create a table

            var table = new Table();
            document.Blocks.Add(table);
            table.CellSpacing = 0;

            // Create the header row

            var rowGroup = new TableRowGroup();
            table.RowGroups.Add(rowGroup);

            var row = new TableRow();
            rowGroup.Rows.Add(row);
            var firstColumn = true;

            // One extra column is added up front, and the first header and data cells span two.
            // Example: 5 matrix columns give 6 TableColumns, and the first column is twice as
            // wide.
            table.Columns.Add(new TableColumn());

            foreach (var column in matrix.Columns)
            {
                table.Columns.Add(new TableColumn());

                if (firstColumn)
                {
                    row.Cells.Add(new TableCell(new Paragraph(new Run(column.Name)) { KeepTogether = true })
                    {
                        ColumnSpan = 2,
                    }.ApplyFirstColumnHeaderBorder());
                }
                else
                {
                    row.Cells.Add(
                        new TableCell(new Paragraph(new Run(column.Name)) {KeepTogether = true}).ApplyHeaderBorder());
                }

                firstColumn = false;
            }

            // Add the data

            foreach (IDictionary<string, object> matrixRow in matrix.Rows.Cast<IDictionary<string, object>>())
            {
                var tableRow = new TableRow();
                rowGroup.Rows.Add(tableRow);
                firstColumn = true;

                foreach (var column in matrix.Columns)
                {
                    // A row without a member for this column prints as an empty cell. Only paths
                    // in matrix.Columns are printed.
                    var value = matrixRow.ContainsKey(column.Path) ? matrixRow[column.Path] : null;

                    string text;

                    if (value == null)
                    {
                        text = string.Empty;
                    }
                    else
                    {
                        // A formatted column must hold a decimal or a DateTime; product cells
                        // carry no format and are already strings.
                        if (String.IsNullOrEmpty(column.StringFormat))
                        {
                            text = value.ToString();
                        }
                        else if (value is Decimal)
                        {
                            text = ((Decimal) value).ToString(column.StringFormat);
                        }
                        else if (value is DateTime)
                        {
                            text = ((DateTime) value).ToString(column.StringFormat);
                        }
                        else
                        {
                            // Any other value type under a format stops the whole document build.
                            throw new Exception("String format and not decimal or Datetime: " + value.GetType());
                        }
                    }

                    if (firstColumn)
                    {
                        tableRow.Cells.Add(new TableCell(new Paragraph(new Run(text)) { KeepTogether = true })
                        {
                            ColumnSpan = 2,
                        }.ApplyFirstColumnBorder());
                    }
                    else
                    {
                        tableRow.Cells.Add(
                            new TableCell(new Paragraph(new Run(text)) {KeepTogether = true}).ApplyBorder());
                    }

                    firstColumn = false;
                }
            }

            return document;
        }
        #endregion

    }
}
