/*
 * Shows per-house totals for a date range with a trailing "Total" row, and prints them. Setting
 * both dates through the properties clears all rows and raises DateSelected. Show merges incoming
 * totals into the existing rows: it reuses each house's view object through houseLookup, inserts
 * new houses in name order and drops houses no longer reported. The total row is rebuilt from zero
 * on each Show, while house rows are updated in place.
 */
using ValreTra.FarmManager.Core;
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.Printing;
using ValreTra.FarmManager.Shell.Views;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Printing;
using System.Windows.Documents;

namespace ValreTra.FarmManager.Houses.Views
{
	public class OverviewViewModel : ViewModelBase, IOverviewView, IComparer<HouseTotalView>
	{
		DateTime? fromDate;
		DateTime? toDate;
		/// <summary>
		/// Maps a HouseGuid to the row object now shown for that house; it is cleared together with
		/// Houses and total when the dates change.
		/// </summary>
		private readonly Dictionary<Guid, HouseTotalView> houseLookup = new Dictionary<Guid, HouseTotalView>();
		ObservableCollection<HouseTotalView> houses;
		HouseTotalView total;
		private string salesValuePassword;

		public override string Title => Locale.Current.GetText("HOUSE_OVERVIEW");

		public DateTime? FromDate
		{
			get { return fromDate; }
			set { fromDate = value; NotifyOfPropertyChange(nameof(FromDate)); DoDateSelected(); }
		}

		public DateTime? ToDate
		{
			get { return toDate; }
			set { toDate = value; NotifyOfPropertyChange(nameof(ToDate)); DoDateSelected(); }
		}

		public ObservableCollection<HouseTotalView> Houses
		{
			get { return houses; }
			set { if (value != houses) { houses = value; NotifyOfPropertyChange(nameof(Houses)); } }
		}

		private bool showSalePrice;
		public bool ShowSalePrice
		{
			get { return showSalePrice; }
			set
			{
				if(value.Equals(showSalePrice)) return;

				if (value == false)
				{
					showSalePrice = value;
					NotifyOfPropertyChange(() => ShowSalePrice);
					return;
				}

				// "1" or "2" chooses which authentication level must pass before the value is
				// turned on; any other value, null included, turns it on at once. Turning it off
				// never asks.
				if (salesValuePassword == "1" || salesValuePassword == "2")
				{
					AuthenticateViewModel authenticateView = new AuthenticateViewModel();
					if (salesValuePassword == "1")
					{
						authenticateView.ShowLevel1(authorised =>
						{
							// Notifies even when refused, so a bound toggle re-reads the unchanged
							// value.
							if (authorised) { showSalePrice = value; } NotifyOfPropertyChange(() => ShowSalePrice);
						}, false);
					}
					else
					{
						authenticateView.ShowLevel2(authorised =>
						{
							if (authorised) { showSalePrice = value; } NotifyOfPropertyChange(() => ShowSalePrice);
						});
					}
				}
				else
				{
					showSalePrice = value;
					NotifyOfPropertyChange(() => ShowSalePrice);
				}
			}
		}

		public void Display()
		{
			shell.ResetContentPanel(true);
			shell.ShowInContentPanel(this);
		}

		public void SetDate(DateTime fromDate, DateTime toDate)
		{
			// Writes the fields directly, so, unlike the property setters, it does not raise
			// DateSelected.
			this.fromDate = fromDate.Date;
			this.toDate = toDate.Date;
			NotifyOfPropertyChange(() => FromDate);
			NotifyOfPropertyChange(() => ToDate);
		}

		public void Show(List<HouseTotal> data)
		{
			// Works on a copy, so the final assignment is a new reference and the Houses setter
			// raises its change.
			ObservableCollection<HouseTotalView> ret = Houses == null ? null : new ObservableCollection<HouseTotalView>(Houses);
			if (ret == null)
			{
				ret = new ObservableCollection<HouseTotalView>();

				total = new HouseTotalView
				{
					HouseName = "Total"
				};
			}

			// Starts as every current house row; rows matched below are struck off and the rest
			// are deleted afterwards.
			var remove = ret.ToList();
			remove.Remove(total);

			total.Weight = 0;
			total.ResetSalesValues();
			total.ResetProductValues();

			foreach (var item in data)
			{
				// A house reported with zero weight is skipped, so its existing row stays in
				// remove and disappears.
				if (item.Weight == 0)
				{
					continue;
				}

				HouseTotalView view;
				if (houseLookup.TryGetValue(item.HouseGuid, out view) == false)
				{
					view = new HouseTotalView
					{
						HouseGuid = item.HouseGuid,
						HouseName = item.HouseName
					};

					houseLookup[item.HouseGuid] = view;

					ret.AddSorted(view, this);
				}
				else
				{
					remove.Remove(view);
				}

				view.Weight = item.Weight;
				total.Weight += item.Weight;

				view.ResetSalesValues();
				foreach (var price in item.Prices)
				{
					view.AddPrice(price.Key, price.Value.Value, price.Value.Weight);
					total.AddPrice(price.Key, price.Value.Value, price.Value.Weight);
				}

				view.SetProducts(item.Products);
				// House rows replace their products, while the total accumulates them.
				total.AddProducts(item.Products);
			}
			
			//check if house has been deleted or reallocated to another cycle
			foreach (var t in remove)
			{
				ret.Remove(t);
				houseLookup.Remove(t.HouseGuid);
			}

			if (ret.Contains(total) == false)
			{
				ret.Add(total);
			}

			total.RemoveEmptyProductsAndSetPercentage();
			//remove zero quantity products ... only reported on when an excel report is requested in totalsView
			//no need for them to show where 0kg was weighed out

			Houses = ret;
			// After Show, Houses always holds at least the total row, so printing becomes possible
			// even when every house had zero weight.
			NotifyOfPropertyChange(() => CanPrint);
		}

		public void SetSalesValuePassword(string val) { salesValuePassword = val; }

		public event Action<DateTime, DateTime> DateSelected;

		private void DoDateSelected()
		{
			if (FromDate != null && ToDate != null)
			{
				var handler = DateSelected;
				if (handler != null)
				{
					Houses = null;
					total = null;
					houseLookup.Clear();

					handler(FromDate.Value.Date, ToDate.Value.Date);
				}
			}
		}

		public bool CanPrint
		{
			get { return (Houses != null && Houses.Count > 0); }
			set { }
		}

		public void Print()
		{
			// Both dates must be set, since FromDate.Value and ToDate.Value throw when empty; the
			// total row is passed separately from the house list.
			var houses = new List<HouseTotalView>(this.houses);
			houses.Remove(total);

			FlowDocument doc = HouseOverviewPrinter.Build(houses, FromDate.Value, ToDate.Value, total);
			var printPreview = new PrintPreview();
			printPreview.Show(doc, PageOrientation.Landscape, true);
		}

		public void PrintCategories()
		{
			var houses = new List<HouseTotalView>(this.houses);
			houses.Remove(total);

			FlowDocument doc = HouseOverviewPrinter.BuildCategories(houses, FromDate.Value, ToDate.Value, total);
			var printPreview = new PrintPreview();
			printPreview.Show(doc, PageOrientation.Landscape, true);
		}

		public int Compare(HouseTotalView x, HouseTotalView y)
		{
			return String.Compare(x.HouseName, y.HouseName, StringComparison.InvariantCulture);
		}
	}
}
