/*
 * Holds the cycle filter choices for the houses screen and copies each change into one
 * FilterCycles object, which it publishes through the event aggregator. Property setters and the
 * two selected-item collections write into that shared filter and then call FilterChanged. Setup
 * refills the house and supplier lists from the stats it is given. CurrentCycles and DateSearch
 * exclude each other: switching one on while the other is on switches the other off through its
 * setter. Back closes the view and publishes a Closing message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Houses.Views
{
    public class CycleHomeFilterViewModel : ViewModelBase, ICycleHomeFilterView
    {
        private readonly IEventAggregator aggregator;
        private bool dateSearch;

        private decimal fillRateMax;
        private decimal fillRateMin;
        /// <summary>
        /// One filter object lasts for the view model's lifetime, and every publishing setter
        /// writes into it first.
        /// </summary>
        private readonly FilterCycles filter;
        private DateTime? fromDate;
        private DateTime? toDate;
        private int selectedDateSearchType;
        private bool currentCycles;

        public CycleHomeFilterViewModel(IEventAggregator aggregator)
        {
            if (aggregator == null)
            {
                throw new ArgumentNullException(nameof(aggregator));
            }
            this.aggregator = aggregator;
            filter = new FilterCycles();
            CompostSuppliers = new ObservableCollection<SupplierData>();
            Houses = new ObservableCollection<HouseData>();
            SelectedSuppliers = new ObservableCollection<SupplierData>();
            SelectedHouses = new ObservableCollection<HouseData>();
            SelectedHouses.CollectionChanged += SelectedHousesChanged;
            SelectedSuppliers.CollectionChanged += SelectedCompostersChanged;
            DateSearchType = new List<string>{"Fill Date", "End Date"};
            // Index 1 picks End Date and publishes; the CurrentCycles assignment below publishes
            // again, so construction sends the filter twice.
            SelectedDateSearchType = 1;
            // This only raises a notification; FillRateMin stays at 0.
            FillRateMax = 200;
            CurrentCycles = true;
        }

        private void SelectedHousesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // ToList gives the filter a copy of the current selection. Each single add or remove
            // publishes, so swapping one selected house for another publishes twice.
            filter.SelectedHouses = SelectedHouses.ToList();
            FilterChanged();
        }

        private void SelectedCompostersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            filter.SelectedComposters = SelectedSuppliers.ToList();
            FilterChanged();
        }

        public override void Show()
        {
            base.Show();
            shell.ShowInNavigationPanel(this, true);
        }

        /// <summary>
        /// Clears and refills the houses and suppliers, so each visit lists them once.
        /// </summary>
        public void Setup(CycleFilterStats filterStats)
        {
            // Clearing these lists leaves the selected collections untouched and publishes
            // nothing, because only the selected collections have handlers.
            Houses.Clear();
            CompostSuppliers.Clear();
            foreach (HouseData house in filterStats.Houses)
            {
                Houses.Add(house);
            }

            foreach (SupplierData supplier in filterStats.UsedComposters)
            {
                CompostSuppliers.Add(supplier);
            }

        }

        public bool CurrentCycles
        {
            get { return currentCycles; }
            set
            {
                if (value.Equals(currentCycles))
                {
                    return;
                }
                currentCycles = value;
                NotifyOfPropertyChange(()=>CurrentCycles);
                filter.CurrentCycles = currentCycles;
                // Example: with DateSearch on, setting this to true sets filter.DateSearch false
                // and then assigns DateSearch false. That setter sees a change and publishes, so
                // only one publish happens.
                if (currentCycles && DateSearch)
                {
                    filter.DateSearch = false;
                    DateSearch = false;
                }
                else
                {
                    FilterChanged();
                }
            }
        }

        public bool DateSearch
        {
            get { return dateSearch; }
            set
            {
                if (value.Equals(dateSearch))
                {
                    return;
                }
                dateSearch = value;
                NotifyOfPropertyChange(()=>DateSearch);
                filter.DateSearch = value;
                // This mirrors CurrentCycles: the nested CurrentCycles setter does the single
                // publish.
                if (dateSearch && currentCycles)
                {
                    filter.CurrentCycles = false;
                    CurrentCycles = false;
                }
                else
                {
                    FilterChanged();
                }
            }
        }

        public DateTime? FromDate
        {
            get { return fromDate; }
            set
            {
                // There is no equality check or property notification, so assigning the same date
                // still publishes.
                fromDate = value;
                filter.FromDate = value;
                FilterChanged();
            }
        }

        public DateTime? ToDate
        {
            get { return toDate; }
            set
            {
                toDate = value;
                filter.ToDate = value;
                FilterChanged();
            }
        }

        public List<string> DateSearchType { get; set; }

        public int SelectedDateSearchType
        {
            get { return selectedDateSearchType; }
            set
            {
                selectedDateSearchType = value;
                // Index 0 means a fill-date search, and any other index means an end-date search.
                filter.FillDateSearch = value == 0;
                FilterChanged();
            }
        }

        public ObservableCollection<SupplierData> CompostSuppliers { get; private set; }
        public ObservableCollection<SupplierData> SelectedSuppliers { get; private set; }
        public ObservableCollection<HouseData> Houses { get; private set; }
        public ObservableCollection<HouseData> SelectedHouses { get; private set; }


        public decimal FillRateMax
        {
            get { return fillRateMax; }
            set
            {
                // The fill-rate bounds only raise notifications; they neither reach the filter nor
                // publish.
                if (value == fillRateMax)
                {
                    return;
                }
                fillRateMax = value;
                NotifyOfPropertyChange(()=>FillRateMax);
            }
        }

        public decimal FillRateMin
        {
            get { return fillRateMin; }
            set
            {
                if (value == fillRateMin)
                {
                    return;
                }
                fillRateMin = value;
                NotifyOfPropertyChange(()=>FillRateMin);
            }
        }

        public decimal FillRate { get; set; }

        public decimal Yield { get; set; }

        public void Back()
        {
            Close();
            // Closing is published after Close returns.
            aggregator.Publish(new Closing());

        }

        private void FilterChanged()
        {
            // Publishes the shared filter as it stands after the change.
            aggregator.Publish(filter);
        }
    }
}
