/*
 * Drives a drill-down for recording picking: date, then house, then picker, then products. The
 * first Show overload stores the callbacks. After that, changing Date, SelectedHouse or
 * SelectedPicker clears the lists that depend on it and invokes the matching callback. The other
 * Show overloads fill Houses, Pickers and Products from plain lists. Every product shown gets
 * QuantityChanged as its listener. That method flags the current house, picker and product as
 * picked, then passes the whole context to the quantityUpdated callback.
 */
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Caliburn.Micro;

namespace ValreTra.FarmManager.Picking.Views
{
    public class RecordPickingViewModel : ViewModelBase, IRecordPickingView
    {
        #region Properties

        public DateTime Date {
            get => date;
            // Acts only on a real change. Houses and Pickers are cleared before selectedDate runs,
            // so lists filled during that callback are not wiped afterwards. The field keeps the
            // time part; only the callback gets the midnight-truncated value.
            set {
                if (value != date)
                {
                    date = value;
                    Houses = null;
                    Pickers = null;
                    selectedDate(date.Date);
                    NotifyOfPropertyChange("Date");
                }
            }
        }
        public PickedHouse SelectedHouse
        {
            get => selectedHouse;
            // Pickers and Products are cleared before selectHouse runs, so a Show(pickers) call
            // made inside the callback survives.
            set {
                if (value != selectedHouse)
                {
                    Pickers = null;
                    Products = null;
                    selectedHouse = value;
                    selectHouse(value);
                    NotifyOfPropertyChange("SelectedHouse");
                }
            }
        }
        public PickedPicker SelectedPicker
        {
            get => selectedPicker;
            set
            {
                if (value != selectedPicker)
                {
                    Products = null;
                    selectedPicker = value;
                    selectPicker(value);
                    NotifyOfPropertyChange("SelectedPicker");
                }
            }
        }
        public ObservableCollection<PickedHouse> Houses
        {
            get => houses;
            set
            {
                houses = value;
                NotifyOfPropertyChange("Houses");
            }
        }
        public ObservableCollection<PickedPicker> Pickers
        {
            get => pickers;
            set
            {
                pickers = value;
                NotifyOfPropertyChange("Pickers");
            }
        }
        public ObservableCollection<PickedProduct> Products
        {
            get => products;
            // Every product in the outgoing collection has Clear called, even when the new value
            // is null. The selection setters assign null to drop the product list.
            set
            {
                if (products != null)
                {
                    foreach (PickedProduct product in products)
                    {
                        product.Clear();
                    }
                }
                products = value;
                NotifyOfPropertyChange("Products");
            }
        }

        private DateTime date;
        private PickedHouse selectedHouse;
        private PickedPicker selectedPicker;
        private Action<PickedHouse> selectHouse;
        private Action<PickedPicker> selectPicker;
        private Action<DateTime> selectedDate;
        /// <summary>
        /// Receives the stored date (time part included), the selected house and picker, and the
        /// changed product and device product.
        /// </summary>
        private Action<Tuple<DateTime, PickedHouse, PickedPicker, PickedProduct, PickedDeviceProduct>> quantityUpdated;

        private ObservableCollection<PickedHouse> houses;
        private ObservableCollection<PickedPicker> pickers;
        private ObservableCollection<PickedProduct> products;
        private bool isRecordMode;

        private bool canUpdate = true;

        public bool IsRecordMode {
            get => isRecordMode;
            set
            {
                if (value.Equals(isRecordMode)) {
                    return;
                }

                isRecordMode = value;
                NotifyOfPropertyChange(() => IsRecordMode);
            }
        }

        public bool CanUpdate {
            get => canUpdate;
            set
            {
                if (value.Equals(canUpdate))
                {
                    return;
                }

                canUpdate = value;
                NotifyOfPropertyChange(() => CanUpdate);
            }
        }

        #endregion

        #region Constructor

        public RecordPickingViewModel() : base()
        {
        }

        #endregion

        #region Methods
        /// <summary>
        /// Writes the date field directly, which skips the Date setter: selectedDate is not invoked
        /// and no lists are cleared. The callbacks must be set before any selection setter runs,
        /// because those setters invoke them.
        /// </summary>
        public void Show(DateTime date, Action<DateTime> selectedDate, Action<PickedHouse> selectHouse, Action<PickedPicker> selectPicker, Action<Tuple<DateTime, PickedHouse, PickedPicker, PickedProduct, PickedDeviceProduct>> quantityUpdated)
        {
            this.date = date;
            NotifyOfPropertyChange("Date");
            this.selectedDate = selectedDate;
            this.selectHouse = selectHouse;
            this.selectPicker = selectPicker;
            this.quantityUpdated = quantityUpdated;

            shell.ShowInContentPanel(this, true);
        }

        /// <summary>
        /// A new house list makes the current pickers stale; Products is left as it is.
        /// </summary>
        public void Show(List<PickedHouse> houses)
        {
            // Convert List to Observable Collection
            Houses = new ObservableCollection<PickedHouse>(houses);

            Pickers = null;
        }

        public void Show(List<PickedPicker> pickers)
        {
            // Convert List to Observable Collection
            Pickers = new ObservableCollection<PickedPicker>(pickers);
        }

        /// <summary>
        /// Each product gets the listener and a copy of the current record mode. Later changes to
        /// IsRecordMode do not reach products already shown.
        /// </summary>
        public void Show(List<PickedProduct> products)
        {
            Products = new ObservableCollection<PickedProduct>(products);

            foreach (PickedProduct product in Products)
            {
                // Register Event Handler
                product.SetListener(QuantityChanged);

                // Adjust Mode based on current View
                product.IsRecordMode = isRecordMode;
            }
        }

        /// <summary>
        /// Only switches record mode on; products shown earlier keep their old mode.
        /// </summary>
        public void SetRecordMode()
        {
            IsRecordMode = true;
        }

        /// <summary>
        /// Needs a selected picker, because selectedPicker.Picker is dereferenced. The title is the
        /// picker's sticker, a space, then the picker's text.
        /// </summary>
        public void Add(PickedProduct product)
        {
            AddPickedQuantityViewModel vm = new AddPickedQuantityViewModel();
            vm.Show(product, string.Format("{0} {1}", selectedPicker.Picker.Sticker, selectedPicker.Picker));
        }

        public void Update(PickedProduct product)
        {
            AddPickedQuantityViewModel vm = new AddPickedQuantityViewModel();
            vm.ShowForUpdate(product, string.Format("{0} {1}", selectedPicker.Picker.Sticker, selectedPicker.Picker));
        }

        /// <summary>
        /// Example: a Quantity of 3 flags house, picker and product as picked and then forwards the
        /// update. A Quantity of 0 changes no flags, never resets them to false, and still forwards
        /// the update.
        /// </summary>
        private void QuantityChanged(Tuple<PickedProduct, PickedDeviceProduct> p)
        {
            if (p.Item2.Quantity > 0)
            {
                selectedHouse.IsPicked = true;
                selectedPicker.IsPicked = true;
                p.Item1.IsPicked = true;
            }

            quantityUpdated(new Tuple<DateTime, PickedHouse, PickedPicker, PickedProduct, PickedDeviceProduct>(date, selectedHouse, selectedPicker, p.Item1, p.Item2));
        }
        #endregion
    }
}
