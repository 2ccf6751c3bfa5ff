/*
 * Drives a kiosk grid that rotates through picking houses, showing one house's pickers at a time
 * and moving on every 30 seconds. Show(list) turns each picker into a dynamic row in its house's
 * Data, displays a house and starts the timer. Each tick calls Loop, which picks the house after
 * the one last shown, wrapping to the first. DisplayHouse rebuilds the column set for that house
 * before handing its rows to the grid. Changing Date raises the Load callback so the caller can
 * fetch data and pass it back through Show(list), and Close stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Threading;
using Caliburn.Micro;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.UI;
using Telerik.Windows.Controls;
namespace ValreTra.FarmManager.Picking.Views
{
    public class PickingOverviewKioskViewModel : ModalViewModelBase, IPickingOverviewKioskView
    {
        private bool showValue;

        private DateTime date;

        private GridViewDataColumn pickerColumn;
        private GridViewDataColumn valueColumn;
        private GridViewDataColumn weightColumn;

        private DispatcherTimer timer;
        private List<PickingOverviewKioskHouse> houses;
        private List<object> data;
        private int index;
        private Guid currentHouse;
        private DateTime lastUpdated;
        private string house;

        public PickingOverviewKioskViewModel()
        {
            // Read once at construction, so a permission change only takes effect in a new
            // instance. It decides whether DisplayHouse includes the value column.
            this.showValue =
                ServiceLocator.Current.GetInstance<IPermissionsService>()
                    .IsAllowed("Picking/PickingOverviewKiosk/ShowValue", false);

            // Created disabled. Show(list) starts it after the first house is displayed, so ticks
            // never run before any houses exist.
            this.timer = new DispatcherTimer();
            this.timer.Interval = TimeSpan.FromSeconds(30);
            this.timer.IsEnabled = false;
            this.timer.Tick += this.TimerTick;

            this.ColumnCollection = new ObservableCollection<GridViewDataColumn>();

            this.pickerColumn = new GridViewDataColumn
            {
                Header = "Picker",
                DataMemberBinding = new Binding("Name"),
                IsFilterable = false
            };

            // The header is the currency resolved from the farm configuration. The column binds to
            // the "Value" key that BuildDynamicObjectsForUI writes into every row.
            this.valueColumn = new GridViewDataColumn
            {
                Header =
                    ServiceLocator.Current.GetInstance<ICurrencyResolver>().Resolve(FarmConfiguration.Currency),
                DataMemberBinding = new Binding("Value") { StringFormat = "{0:N2}" },
                DataType = typeof(double),
                IsFilterable = false
            };

            this.weightColumn = new GridViewDataColumn
            {
                Header = FarmConfiguration.WeightUnit.ToString(),
                DataMemberBinding = new Binding("TotalWeight") { StringFormat = "{0:N1}" },
                DataType = typeof(double),
                IsFilterable = false
            };
        }

        public override void Close()
        {
            base.Close();

            // The timer field is cleared before it is stopped and unhooked, so a second Close
            // finds null and skips that step.
            var tmr = this.timer;
            this.timer = null;

            if (tmr != null)
            {
                tmr.Stop();
                tmr.Tick -= this.TimerTick;
            }
        }

        private void TimerTick(object sender, EventArgs e)
        {
            this.Loop();
        }

        public override void Show()
        {
            var wm = ServiceLocator.Current.GetInstance<IWindowManager>();
            // Blocks on the window manager's async call until it completes, so Show keeps a
            // synchronous signature.
            wm.ShowWindowAsync(this).GetAwaiter().GetResult();
        }

        public DateTime Date
        {
            get => this.date;
            set
            {
                if (value.Equals(this.date))
                {
                    return;
                }
                this.date = value;
                this.NotifyOfPropertyChange(() => this.Date);
                // Runs only when the date actually changes, after the notification, and passes the
                // date with its time part removed.
                this.Load?.Invoke(this.Date.Date);
            }
        }

        public string House
        {
            get => this.house;
            set
            {
                if (value == this.house)
                {
                    return;
                }
                this.house = value;
                this.NotifyOfPropertyChange(() => this.House);
            }
        }

        public ObservableCollection<GridViewDataColumn> ColumnCollection { get; private set; }
        public Action<DateTime> Load { get; set; }

        public void SetDate(DateTime date)
        {
            this.Date = date;
        }

        public void Show(List<PickingOverviewKioskHouse> data)
        {
            // Rows are built before Loop so the house shown first already has its Data. The timer
            // is started only if it is not already running.
            this.houses = data;
            this.BuildDynamicObjectsForUI(data);
            this.Loop();
            if (!this.timer.IsEnabled)
            {
                this.timer.Start();
            }
        }

        /// <summary>
        /// Iterates the stored houses field, which Show(list) has just set. Each house gets one row
        /// per picker, appended to that house's existing Data.
        /// </summary>
        private void BuildDynamicObjectsForUI(List<PickingOverviewKioskHouse> data)
        {
            foreach (var house in this.houses)
            {
                foreach (var picker in house.Pickers)
                {
                    IDictionary<string, object> expando = new ExpandoObject();
                    expando["Name"] = picker.Name;
                    expando["Value"] = picker.Value;
                    expando["TotalWeight"] = picker.Weight;

                    // Adds one key per product of the house, named by the product Guid as text to
                    // match the product column bindings. If a house has products A and B and a
                    // picker picked only A, that picker's row holds A's weight and decimal.Zero
                    // for B.
                    foreach (var productData in house.Products)
                    {
                        decimal productWeight;
                        expando[productData.Guid.ToString()] = picker.Products.TryGetValue(
                            productData.Guid,
                            out productWeight)
                                                                   ? productWeight
                                                                   : decimal.Zero;
                    }

                    house.Data.Add(expando);
                }
            }
        }

        /// <summary>
        /// Works on a copy of the house list. With houses H1, H2 and H3 and H2 last shown,
        /// nextIndex is 2, so H3 is shown next. With H3 last shown, nextIndex is 3, which is not
        /// below 3, so the rotation wraps to H1.
        /// </summary>
        private void Loop()
        {
            var houseList = new List<PickingOverviewKioskHouse>(this.houses);

            if (houseList.Count == 0)
            {
                return;
            }

            // An empty Guid means no house has been shown yet. With a single house, there is
            // nothing to rotate to.
            if (this.currentHouse == Guid.Empty || houseList.Count == 1)
            {
                this.ShowFirst(houseList);
                return;
            }

            var currentHouse = houseList.FirstOrDefault(h => h.HouseGuid == this.currentHouse);

            // The last shown house is no longer in the list, so the rotation restarts from the
            // first house.
            if (currentHouse == null)
            {
                this.ShowFirst(houseList);
                return;
            }

            var nextIndex = houseList.IndexOf(currentHouse) + 1;

            if (nextIndex >= houseList.Count)
            {
                this.ShowFirst(houseList);
                return;
            }

            this.index = nextIndex;
            this.currentHouse = houseList[this.index].HouseGuid;
            this.DisplayHouse(houseList[this.index]);
        }

        private void ShowFirst(List<PickingOverviewKioskHouse> houseList)
        {
            this.index = 0;
            var currentHouse = houseList[0];
            this.currentHouse = currentHouse.HouseGuid;
            this.DisplayHouse(currentHouse);
        }

        private void DisplayHouse(PickingOverviewKioskHouse hse)
        {
            // Clearing Data first lets the grid drop its rows before the columns change. Because
            // the Data setter ignores an equal value, it also makes reassigning the same house's
            // list raise a notification again.
            this.Data = null;
            this.House = hse.House;
            this.LastUpdated = hse.LastUpdatedTime;
            // Columns are rebuilt for every house because each house has its own set of products.
            // The order is picker, then value if permitted, then weight, then products sorted by
            // Order and then Weight.
            this.ColumnCollection.Clear();

            var list = new List<GridViewDataColumn>();

            list.Add(this.pickerColumn);
            if (this.showValue)
            {
                list.Add(this.valueColumn);
            }
            list.Add(this.weightColumn);

            foreach (ProductData curProduct in
                hse.Products.OrderBy(p => p.Order).ThenBy(p => p.Weight))
            {
                // Binds to the product Guid key written into each row. Grouping and filtering are
                // turned off for these columns.
                GridViewDataColumn dataColumn = new GridViewDataColumn
                {
                    Header = curProduct.Name,
                    DataMemberBinding =
                    new Binding(curProduct.Guid.ToString()) { StringFormat = "{0:N1}" },
                    DataType = typeof(double?),
                    IsFilterable = false,
                    IsGroupable = false
                };

                list.Add(dataColumn);
            }

            this.ColumnCollection.AddRange(list);

            this.Data = hse.Data;
        }

        public DateTime LastUpdated
        {
            get => this.lastUpdated;
            set
            {
                if (value.Equals(this.lastUpdated))
                {
                    return;
                }
                this.lastUpdated = value;
                this.NotifyOfPropertyChange(() => this.LastUpdated);
            }
        }

        [SuppressMessage(
            "Microsoft.Usage",
            "CA2227:CollectionPropertiesShouldBeReadOnly",
            Justification = "Reviewed. Suppression is OK here.")]
        public List<object> Data
        {
            get => this.data;
            set
            {
                if (Equals(value, this.data))
                {
                    return;
                }
                this.data = value;
                this.NotifyOfPropertyChange(() => this.Data);
            }
        }
    }
}
