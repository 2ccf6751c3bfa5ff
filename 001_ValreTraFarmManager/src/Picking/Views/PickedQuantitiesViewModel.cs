/*
 * Turns picked-quantity records into a per-picker grid. Callers change the dates, which raises
 * GetPickedQuantities, and answer by calling Show with the records, products and categories.
 * RefreshData then builds the fixed columns (picker, team, weight, value per weight) plus one
 * column per product or category, and one ExpandoObject row per picker whose members are keyed by
 * the product Guid string. It exposes those rows through Data. Option setters clear the grid and
 * rebuild it from the stored lists, the totals and averages toggles only swap aggregate functions,
 * and Print renders the current columns and view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Printing;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Documents;
using ValreTra.FarmManager.Controls;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Printing;
using ValreTra.FarmManager.UI;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using PickedQuantity = ValreTra.FarmManager.Picking.Entities.PickedQuantity;

namespace ValreTra.FarmManager.Picking.Views
{
	public class PickedQuantitiesViewModel : ViewModelBase, IPickedQuantitiesView
	{
		#region Private Fields

		private FlowDocument document;
		private List<ViewOption> options;
		private ViewOption selectedOption;
		private List<PickedQuantity> data;
		private List<ProductData> products;
		private List<ProductData> categories;
		private List<ViewOption> productOptions;
		private ViewOption selectedProductOption;
		/// <summary>
		/// Per product or category Guid, the sum of TotalWeight over all pickers; it is the
		/// denominator for the PickedPercentageProduct option and is rebuilt on every RefreshData.
		/// </summary>
		private Dictionary<Guid, decimal> productTotalsLookup;
		/// <summary>
		/// The team, picker, weight and valuePerWeight columns are created once in BuildColumns and
		/// reused across refreshes; they are re-inserted into ColumnCollection when missing.
		/// </summary>
		private GridViewDataColumn teamColumn;
		private GridViewDataColumn pickerColumn;
		private GridViewDataColumn weightColumn;
		private List<dynamic> dynamicData;
		private QueryableCollectionView view;
		private bool showAverages;
		private bool showTotals;
		private bool showDataBar;
		private bool showPricePerWeight;
		private GridViewDataColumn valuePerWeight;
		private string weightUnit;
		private DateTime fromDate = DateTime.Now.Date;
		private DateTime toDate = DateTime.Now.Date;

		/// <summary>
		/// Guid to column for the product columns currently in ColumnCollection, used by
		/// RefreshData to tell which columns to add, keep or remove.
		/// </summary>
		private readonly Dictionary<Guid, GridViewDataColumn> columnLookup = new Dictionary<Guid, GridViewDataColumn>();
        /// <summary>
        /// Both lists are refilled by BuildColumns and decide which columns SetAggregateFunctions
        /// gives sums or averages to.
        /// </summary>
        private readonly List<GridViewDataColumn> totalColumns = new List<GridViewDataColumn>();
		private readonly List<GridViewDataColumn> averageColumns = new List<GridViewDataColumn>();

		#endregion

		#region Constructor

		/// <summary>
		/// The option setters run here before any data exists, so their refresh guard skips
		/// RefreshData; valuePerWeight is still null, so ShowPricePerWeight only stores the flag.
		/// </summary>
		public PickedQuantitiesViewModel()
		{
			ColumnCollection = new ObservableCollection<GridViewDataColumn>();
			Options = PickedQuantitiesViewOptions.Options;
			SelectedOption = PickedQuantitiesViewOptions.PickedUnits;
			ProductOptions = PickedQuantitiesViewOptions.ProductOptions;
			SelectedProductOption = PickedQuantitiesViewOptions.Products;
			ShowPricePerWeight = true;
			WeightUnit = FarmConfiguration.WeightUnit.ToString();
		}
		#endregion

		#region Properties

		public override string Title => Locale.Current.GetText("PICKING_QUANTITIES");

		public DateTime FromDate
        {
            get { return fromDate; }
            set
            {
                // Only the calendar day is kept, so CanSearch compares days; a valid range
                // immediately queries again, while e.g. From on the 5th and To on the 3rd raises
                // nothing.
                fromDate = value.Date;
                NotifyOfPropertyChange(nameof(FromDate));
                NotifyOfPropertyChange(nameof(CanSearch));
                if (CanSearch)
                {
                    Search();
                }
            }
        }

        public DateTime ToDate
        {
            get { return toDate; }
            set
            {
                toDate = value.Date;
                NotifyOfPropertyChange(nameof(ToDate));
                NotifyOfPropertyChange(nameof(CanSearch));
                if (CanSearch)
                {
                    Search();
                }
            }
        }

		public List<ViewOption> Options
		{
			get { return options; }
			set
			{
				if (Equals(value, options))
				{
					return;
				}
				options = value;
				NotifyOfPropertyChange(nameof(Options));
			}
		}

		public ViewOption SelectedOption
		{
			get { return selectedOption; }
			set
			{
				if (Equals(value, selectedOption))
				{
					return;
				}
				selectedOption = value;
				NotifyOfPropertyChange(nameof(SelectedOption));
				// Clearing first matters because RefreshData keeps any existing column whose Guid
				// is still present; without it, headers built for the previous option (such as the
				// " %" suffix) would stay.
				ClearLookups();
				// Rebuilds only after Show has supplied lists; before that the new option is just
				// stored.
				if (data != null && products != null)
				{
					RefreshData(data, products, categories);
				}
			}
		}

		public List<ViewOption> ProductOptions
		{
			get { return productOptions; }
			set
			{
				if (Equals(value, productOptions))
				{
					return;
				}
				productOptions = value;
				NotifyOfPropertyChange(() => ProductOptions);
			}
		}

		public string WeightUnit
		{
			get => weightUnit;
			set
			{
				if(value == weightUnit)
					return;

				weightUnit = value;
				NotifyOfPropertyChange(() => WeightUnit);
			}
		}
		public ViewOption SelectedProductOption
		{
			get { return selectedProductOption; }
			set
			{
				if (Equals(value, selectedProductOption))
				{
					return;
				}
				selectedProductOption = value;
				NotifyOfPropertyChange(() => SelectedProductOption);
				ClearLookups();
				if (data != null && products != null)
				{
					RefreshData(data, products, categories);
				}
			}
		}

		public bool ShowPricePerWeight
		{
			get { return showPricePerWeight; }
			set
			{
				if (value.Equals(showPricePerWeight))
				{
					return;
				}
				showPricePerWeight = value;
				NotifyOfPropertyChange(() => ShowPricePerWeight);
				// valuePerWeight exists only after the first BuildColumns, so before that this
				// only records the flag.
				if (valuePerWeight != null)
				{
					valuePerWeight.IsVisible = ShowPricePerWeight;
				}
			}
		}

		/// <summary>
		/// Holds the last printed document; assigning it re-evaluates CanPrint.
		/// </summary>
		private FlowDocument Document
		{
			get { return document; }
			set
			{
				document = value;
				NotifyOfPropertyChange(nameof(CanPrint));
			}
		}

		public bool ShowAverages
		{
			get { return showAverages; }
			set
			{
				if (value.Equals(showAverages))
				{
					return;
				}
				showAverages = value;
				NotifyOfPropertyChange(() => ShowAverages);
				// Changes footers on the existing columns and rows without rebuilding the grid.
				SetAggregateFunctions();
			}
		}

		public bool ShowTotals
		{
			get { return showTotals; }
			set
			{
				if (value.Equals(showTotals))
				{
					return;
				}
				showTotals = value;
				NotifyOfPropertyChange(() => ShowTotals);
				SetAggregateFunctions();
			}
		}

		public bool ShowDataBar
		{
			get { return showDataBar; }
			set
			{
				if (value.Equals(showDataBar))
				{
					return;
				}
				showDataBar = value;
				NotifyOfPropertyChange(() => ShowDataBar);
				// Unlike the aggregate toggles, this forces a full column and row rebuild.
				ClearLookups();

                if(data != null && products != null)
                {
                    RefreshData(data, products, categories);
                }
			}
		}

		/// <summary>
		/// Equal dates count as valid, giving a single-day range.
		/// </summary>
		public bool CanSearch
		{
			get
			{
				return FromDate <= ToDate;
			}
			set { }
		}

		/// <summary>
		/// The grid is emptied before the event is raised, so with no subscriber the view just
		/// stays empty.
		/// </summary>
		public void Search()
		{
			ClearLookups();
			GetPickedQuantities?.Invoke(FromDate, ToDate);
		}

		/// <summary>
		/// Only grid state is cleared; the stored data, products and categories stay so option
		/// changes can rebuild without a new query.
		/// </summary>
		private void ClearLookups()
		{
			ColumnCollection.Clear();
			dynamicData = null;
			view = null;
			columnLookup.Clear();
		}

		public override void Show()
		{
			base.Show();
			shell.ResetContentPanel(true);
            shell.ShowInContentPanel(this, true);
		}

        public event Action<DateTime, DateTime> GetPickedQuantities;

		/// <summary>
		/// Writes the fields directly, so no time truncation and no automatic Search happen here,
		/// unlike the property setters.
		/// </summary>
		public void SetDates(DateTime start, DateTime end)
		{
            fromDate = start;
            toDate = end;

            NotifyOfPropertyChange(() => FromDate);
            NotifyOfPropertyChange(() => ToDate);
        }

		/// <summary>
		/// The lists are kept by reference for later rebuilds; RefreshData may remove unused
		/// products from the products list, so later rebuilds start without them.
		/// </summary>
		public void Show(List<PickedQuantity> data, List<ProductData> products, List<ProductData> categories)
		{
			this.data = data;
			this.products = products;
			this.categories = categories;

			RefreshData(data, products, categories);
		}

        private void RefreshData(List<PickedQuantity> data, List<ProductData> products, List<ProductData> categories)
        {
			// The dynamic data dictionary is mapped from guid product, to product quantity
			// AddProduct will add values to the data dicationary to match each column added

			var showCategories = SelectedProductOption == PickedQuantitiesViewOptions.ProductCategories;
			// The team column is shown only if some picker has a non-blank team; empty data hides
			// it.
			var showTeam = data.Any(p => !string.IsNullOrWhiteSpace(p.Picker.Team));

            var tempColumLookup = new Dictionary<Guid, GridViewDataColumn>();

            productTotalsLookup = new Dictionary<Guid, decimal>();
			// BuildColumns also fills productTotalsLookup, which BuildPickerRow needs for product
			// percentages, so it must run before the rows are built.
			var columns = BuildColumns(data, products, categories, showTeam, showCategories, tempColumLookup, productTotalsLookup, out var productColumns);

            // After ClearLookups the collection is empty, so these inserts in order give picker,
            // team, weight, value per weight; on repeat Show calls they are already present and
            // skipped.
            if (!ColumnCollection.Contains(pickerColumn))
            {
				ColumnCollection.Insert(0, pickerColumn);

            }
            if(!ColumnCollection.Contains(teamColumn))
            {
                ColumnCollection.Insert(1, teamColumn);
            }
			if (!ColumnCollection.Contains(weightColumn))
			{
				ColumnCollection.Insert(2, weightColumn);

			}
			if (!ColumnCollection.Contains(valuePerWeight))
			{
				ColumnCollection.Insert(3, valuePerWeight);
			}

			// The task is waited on straight away, so the rows are built before RefreshData
			// continues; a failure inside surfaces from Wait as an AggregateException.
			var outerTask = Task<Tuple<Dictionary<Guid, GridViewDataColumn>, List<dynamic>>>.Factory.StartNew(() =>
			{
				var pickerRows = new List<object>();

				// Create a list of the product/column to make removing them easier
				var unusedProducts = showCategories ? categories.Select(p => p.Guid).ToList() : products.Select(p => p.Guid).ToList();
				// Go through the picked quantities and as they are used remove them from the unused lists

				foreach (var pickedQuantity in data)
				{
					// Each call also removes from unusedProducts every Guid this picker has a
					// positive quantity for.
					var dd = BuildPickerRow(products, categories, pickedQuantity, productTotalsLookup, unusedProducts, showCategories);


					pickerRows.Add(dd);
				}

				// Remove the unused products not only from the unused list but also from the columns
				foreach (var unusedProduct in unusedProducts)
				{
					// Whatever is left in unusedProducts had no positive quantity for any picker,
					// so its column is dropped from productColumns, which becomes the set of
					// columns to show.
					columns.Remove(productColumns[unusedProduct]);
                    productColumns.Remove(unusedProduct);

					if (showCategories)
					{
						categories.Remove(products.Find(pd => pd.Guid == unusedProduct));
					}
					else
					{
						// In product mode the product is also removed from the list Show stored,
						// so later option rebuilds produce no column for it.
						products.Remove(products.Find(pd => pd.Guid == unusedProduct));
					}
				}

				return new Tuple<Dictionary<Guid, GridViewDataColumn>, List<dynamic>>(productColumns, pickerRows);
			});

			outerTask.Wait();

            var data2 = outerTask.Result;

            // Diff against the shown columns: with {A,B} shown and {B,C} built, B keeps its old
            // column, C is added and A is removed.
            var tempColumn2 = new Dictionary<Guid, GridViewDataColumn>(columnLookup);

            // Add new Columns
            foreach (var keyValuePair in data2.Item1)
            {
                if (tempColumn2.ContainsKey(keyValuePair.Key))
                {
                    tempColumn2.Remove(keyValuePair.Key);
                    continue;
                }
	            columnLookup[keyValuePair.Key] = keyValuePair.Value;
	            ColumnCollection.Add(keyValuePair.Value);
            }

            // Remove Unused Columns
            foreach (var keyValuePair in tempColumn2)
            {
                ColumnCollection.Remove(keyValuePair.Value);
                columnLookup.Remove(keyValuePair.Key);
            }


            // A new view over the rows, followed by the Data notification, makes the grid rebind;
            // CanPrint depends on these rows.
            dynamicData = data2.Item2;
            if (dynamicData != null)
                view = new QueryableCollectionView(dynamicData);

            NotifyOfPropertyChange(() => Data);
            NotifyOfPropertyChange(nameof(CanPrint));
        }

		/// <summary>
		/// Returns the full column list and outputs productColumns, the Guid-keyed product or
		/// category columns; the dictionary argument shadows the columnLookup field and receives
		/// the same Guid-to-column entries.
		/// </summary>
		private List<GridViewDataColumn> BuildColumns(List<PickedQuantity> data, IEnumerable<ProductData> products, IEnumerable<ProductData> categories, bool showTeam, bool showCategories, Dictionary<Guid, GridViewDataColumn> columnLookup, Dictionary<Guid, decimal> productTotalsLookup, out Dictionary<Guid, GridViewDataColumn> productColumns)
		{
			var columns = new List<GridViewDataColumn>();
			totalColumns.Clear();
			averageColumns.Clear();


			if (teamColumn == null)
			{
				teamColumn = new GridViewDataColumn { Header = "Team", DataMemberBinding = new Binding("Team") };
			}
			columns.Add(teamColumn);
            teamColumn.IsVisible = showTeam;


			if (pickerColumn == null)
			{
				pickerColumn = new GridViewDataColumn { Header = "Picker", DataMemberBinding = new Binding("Picker") };
			}
			columns.Add(pickerColumn);

			if (weightColumn == null)
			{
				weightColumn = new GridViewDataColumn
				{
					Header = FarmConfiguration.WeightUnit.ToString(),
					DataMemberBinding = new Binding("TotalWeight") { StringFormat = "{0:N1}" },
					DataType = typeof(double),
					IsGroupable = false,
					FilterMemberPath = "TotalWeight",
					FilterMemberType = typeof(double)
				};
			}
			else
			{
				// Reused fixed columns keep aggregates from the last build, so they are cleared
				// before SetAggregateFunctions adds them again.
				weightColumn.AggregateFunctions.Clear();
			}
			// Weight gets both sums and averages, while valuePerWeight below gets averages only.
			totalColumns.Add(weightColumn);
			averageColumns.Add(weightColumn);
			columns.Add(weightColumn);

			if (valuePerWeight == null)
			{
				valuePerWeight = new GridViewDataColumn
				{
					Header = $"{FarmConfiguration.Currency.ToCurrencyString()}/{FarmConfiguration.WeightUnit.ToString()}",
					DataMemberBinding = new Binding("ValuePerWeight") { StringFormat = "{0:N3}" },
					DataType = typeof(double),
					IsGroupable = false,
					FilterMemberPath = "ValuePerWeight",
					FilterMemberType = typeof(double)
				};
			}
			else
			{
				valuePerWeight.AggregateFunctions.Clear();
			}
			averageColumns.Add(valuePerWeight);
			columns.Add(valuePerWeight);


            productColumns = new Dictionary<Guid, GridViewDataColumn>();

			IEnumerable<ProductData> productData = showCategories ? categories : products;
			// Example suffixes: "Apples %" for either percentage option, "Apples" plus the weight
			// unit for PickedWeight, and a bare name otherwise.
			bool showAsPercentage = SelectedOption == PickedQuantitiesViewOptions.PickedPercentagePicker || SelectedOption == PickedQuantitiesViewOptions.PickedPercentageProduct;
			var titleSuffix = showAsPercentage
				? " %"
				: (SelectedOption == PickedQuantitiesViewOptions.PickedWeight ? " " + FarmConfiguration.WeightUnit.ToString() : string.Empty);

			// Furthermore we need a column per product
			foreach (var productData1 in productData)
			{
				// The binding path is the Guid string, matching the member names AddProduct writes
				// onto each row.
				var column = new GridViewDataColumn
				{
					Header = productData1.Name + titleSuffix,
					DataMemberBinding = new Binding(productData1.Guid.ToString()) { StringFormat = "{0:N1}" },
					DataType = typeof(double?),
					IsFilterable = false,
					IsGroupable = false,
				};
				// Percentage columns get averages but never sums.
				if (!showAsPercentage)
				{
					totalColumns.Add(column);
				}
				averageColumns.Add(column);

				columnLookup[productData1.Guid] = column;
				columns.Add(column);
                productColumns[productData1.Guid] = column;

				decimal totalQuantity = 0M;
				// Sums TotalWeight of the first matching entry per picker, e.g. 12.5 and 7.5 give
				// 20; pickers without the Guid add nothing.
				foreach (var pickedQuantity1 in data)
				{
					var productQuantities = showCategories ? pickedQuantity1.Categories : pickedQuantity1.Products;
					ProductQuantity productQuantity1 = productQuantities.FirstOrDefault(pq => pq.ProductGuid == productData1.Guid);
					if (productQuantity1 != null)
					{
						totalQuantity += productQuantity1.TotalWeight;
					}
				}
				productTotalsLookup[productData1.Guid] = totalQuantity;
			}
			SetAggregateFunctions();

            return columns;
		}

        /// <summary>
        /// The view is detached and Data notified before the aggregates change, then a new view
        /// over the same rows is attached, so the grid recomputes its footers.
        /// </summary>
        private void SetAggregateFunctions()
        {
            var old = dynamicData;
			dynamicData = null;
			view = null;
			NotifyOfPropertyChange(() => Data);

			// Aggregates are cleared on both lists before re-adding, so toggling never stacks
			// duplicate functions on a column.
			averageColumns.ForEach(c =>
			{
				c.AggregateFunctions.Clear();
			});

			totalColumns.ForEach(c =>
			{
				c.AggregateFunctions.Clear();
			});

			if (showTotals)
			{
				AddTotalAggregates();
			}

			if (showAverages)
			{
				AddAverageAggregates();
			}

            dynamicData = old;
			if (dynamicData != null)
				view = new QueryableCollectionView(dynamicData);

			NotifyOfPropertyChange(() => Data);
		}

		private void AddAverageAggregates()
		{
			foreach (GridViewDataColumn column in averageColumns)
			{
				// valuePerWeight averages use three decimals to match its cell format; every other
				// average uses one.
				var format = column == valuePerWeight
					? "Average {0:N3}"
					: "Average {0:N1}";

				// SourceField is the column's binding path, i.e. a property name or a product Guid
				// string on the row.
				column.AggregateFunctions.Add(
					new DoubleAverageFunction
					{
						SourceField = column.DataMemberBinding.Path.Path,
						ResultFormatString = format,
						SourceFieldType = typeof(double?)
					});
			}
		}

		private void AddTotalAggregates()
		{
			foreach (GridViewDataColumn column in totalColumns)
			{
				// Sums use a localized result format rather than a fixed string.
				column.AggregateFunctions.Add(
					new DoubleSumFunction
					{
						SourceField = column.DataMemberBinding.Path.Path,
						ResultFormatString = Locale.Current.GetText("PICKED_QUANTITIES_TOTAL_TEXT"),
						SourceFieldType = typeof(double?)
					});
			}
		}

		/// <summary>
		/// Orders rows by their Picker label, case-insensitively under the invariant culture.
		/// </summary>
		private class PickerComparer : IComparer<object>
		{
			public int Compare(dynamic x, dynamic y)
			{
				return String.Compare(x.Picker, y.Picker, StringComparison.InvariantCultureIgnoreCase);
			}
		}

		/// <summary>
		/// Builds one row whose Picker label is "sticker - forename surname" and whose members
		/// include every product or category, so all rows have the same keys.
		/// </summary>
		private dynamic BuildPickerRow(List<ProductData> products, List<ProductData> categories, PickedQuantity pickedQuantity, Dictionary<Guid, decimal> productTotalsLookup, List<Guid> unusedProducts, bool showCategories)
		{
			dynamic dd = new ExpandoObject();
			dd.Team = pickedQuantity.Picker.Team;
			dd.Picker = $"{pickedQuantity.Picker.Sticker} - {pickedQuantity.Picker.Forename} {pickedQuantity.Picker.Surname}";
			dd.TotalWeight = Convert.ToDouble(pickedQuantity.TotalWeight);
			// Value per weight is TotalValue over TotalWeight, e.g. 30 over 12 gives 2.5, and 0
			// when the weight is not positive.
			dd.ValuePerWeight = Convert.ToDouble(pickedQuantity.TotalWeight > 0 ? (pickedQuantity.TotalValue / pickedQuantity.TotalWeight) : 0);

			// ToDictionary throws on a duplicate ProductGuid, so each picker's product or category
			// list must hold unique Guids.
			var productData = showCategories ? pickedQuantity.Categories.ToDictionary(p => p.ProductGuid) : pickedQuantity.Products.ToDictionary(p => p.ProductGuid);
			var pp = showCategories ? categories : products;
			foreach (var productData1 in pp)
			{
				AddProduct(productData, productData1, dd, pickedQuantity, productTotalsLookup);
			}

			// Remove all products which are used from the list of unused products
			var pq = showCategories ? pickedQuantity.Categories : pickedQuantity.Products;
			foreach (var productQuantity in pq)
			{
				// Only a positive quantity marks a Guid as used; zero or negative quantities leave
				// it unused.
				if (!unusedProducts.Contains(productQuantity.ProductGuid) || !(productQuantity.Quantity > 0))
					continue;

				unusedProducts.Remove(productQuantity.ProductGuid);
			}

			return dd;
		}

		/// <summary>
		/// Writes one cell, keyed by the product Guid string, whose value depends on
		/// SelectedOption; a missing or zero quantity writes null, leaving the cell empty.
		/// </summary>
		private void AddProduct(Dictionary<Guid, ProductQuantity> pl, ProductData productData, ExpandoObject dd, PickedQuantity pickedQuantity, Dictionary<Guid, decimal> productTotalsLookup)
		{
			if (!pl.TryGetValue(productData.Guid, out var productQuantity) || productQuantity.Quantity == 0)
			{
				((IDictionary<string, object>)dd)[productData.Guid.ToString()] = null;
				return;
			}

			// This branch has no return, but none of the later conditions match PickedUnits, so
			// the unit count stays.
			if (SelectedOption == PickedQuantitiesViewOptions.PickedUnits)
			{
				((IDictionary<string, object>)dd)[productData.Guid.ToString()] = Convert.ToDouble(productQuantity.Quantity);
			}
			if (SelectedOption == PickedQuantitiesViewOptions.PickedCrates)
			{
				((IDictionary<string, object>)dd)[productData.Guid.ToString()] = Convert.ToDouble(productQuantity.Crates);
				return;
			}
			if (SelectedOption == PickedQuantitiesViewOptions.PickedWeight)
			{
				((IDictionary<string, object>)dd)[productData.Guid.ToString()] = Convert.ToDouble(productQuantity.TotalWeight);
				return;
			}
			// Share of this picker's weight, e.g. 3 of the picker's 12 gives 25; 0 when the picker
			// weighed nothing.
			if (SelectedOption == PickedQuantitiesViewOptions.PickedPercentagePicker)
			{
				((IDictionary<string, object>)dd)[productData.Guid.ToString()] = Convert.ToDouble(pickedQuantity.TotalWeight > 0 ? (productQuantity.TotalWeight / pickedQuantity.TotalWeight) * 100 : 0);
				return;
			}
			// Share of the product's total across all pickers, e.g. 5 of a total of 20 gives 25; 0
			// when the total is not positive.
			if (SelectedOption == PickedQuantitiesViewOptions.PickedPercentageProduct)
			{
				((IDictionary<string, object>)dd)[productData.Guid.ToString()] = Convert.ToDouble(productTotalsLookup[productData.Guid] > 0 ? (productQuantity.TotalWeight / productTotalsLookup[productData.Guid]) * 100 : 0);
			}
		}

		/// <summary>
		/// True only once rows exist and at least one picker row was built.
		/// </summary>
		public bool CanPrint
		{
			get { return dynamicData != null && dynamicData.Count > 0; }
			set { }
		}

		public void Print()
		{
			// The document is built from the current columns and view, so visibility, aggregates
			// and sorting as shown feed the print.
			Document = PickedQuantitiesPrinter.Build(ColumnCollection, view, FromDate, ToDate, SelectedOption);
			var preview = new PrintPreview();
			preview.Show(Document, PageOrientation.Landscape, true);
		}

		public QueryableCollectionView Data => view;
        public ObservableCollection<GridViewDataColumn> ColumnCollection { get; private set; }

		#endregion

        #region Close

        /// <summary>
        /// The team, picker and weight columns are nulled so the next BuildColumns creates fresh
        /// ones; data.Clear empties the same list instance that was passed to Show.
        /// </summary>
        public override void Close()
        {
            base.Close();
	        ColumnCollection.Clear();
            teamColumn = null;
			pickerColumn = null;
			weightColumn = null;
	        columnLookup.Clear();
			totalColumns.Clear();
			averageColumns.Clear();
			dynamicData = null;
	        view = null;
	        data?.Clear();
		}

        #endregion
    }
}
