/*
 * Runs a touch kiosk where a picker types a sticker code on on-screen keys, signs in, and records
 * punnets and crates picked per house and product. The code-behind only edits the Filter text box.
 * Outside code feeds PickingKioskViewModel with employees, houses, products and records through
 * its Show methods, and is called back through the EmployeeSelected, SaveRecords, UpdateTime and
 * FinishTime delegates. Go signs a picker in, moves to tab 1 and arms a two-minute one-shot timer
 * that each house change or count change restarts. When the timer fires, or on Complete, Finished
 * or Cancel, Reset returns the kiosk to tab 0. ShowRecords builds a HouseView per house and a
 * ProductView per product, and UpdateItems turns ProductViews with new counts into PickedQuantity
 * records.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.UI;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.Windows;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    ///   Interaction logic for PickingKioskView.xaml
    /// </summary>
    public partial class PickingKioskView : UserControl
    {
        public PickingKioskView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Appends the clicked button's caption to the Filter text box, so the keypad builds the
        /// sticker code one character at a time; a button with null content appends nothing.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            Filter.Text += ((Button) sender).Content?.ToString();
        }

        private void Clear_OnClick(object sender, RoutedEventArgs e)
        {
            Filter.Text = string.Empty;
        }
    }

    public class PickingKioskViewModel : ViewModelBase, IPickingKioskView
    {
        private readonly IRequestDispatcher dispatcher;

        /// <summary>
        /// Houses returns this same instance, so ShowHouses and ShowRecords refill it in place
        /// rather than replacing it, and bindings keep working.
        /// </summary>
        private readonly ObservableCollection<HouseView>
            houses = new ObservableCollection<HouseView>();

        /// <summary>
        /// Flat list of every house's ProductViews, built by ShowRecords. UpdateItems scans it for
        /// entries with new counts, and Reset empties it.
        /// </summary>
        private readonly List<ProductView>
            allProductViews = new List<ProductView>();

        private readonly Timer timer;
        private List<ProductView> productViews;

        /// <summary>
        /// Requests a two-way sync and ignores both the response and any exception passed to the
        /// callback.
        /// </summary>
        public void Sync()
        {
            dispatcher.Execute<SyncRequest, SyncResponse>(new SyncRequest(SyncDirection.Both),
                (req, res, ex) => { });
        }

        private string filter;
        private List<PickerData> employees;
        private List<ProductData> allProducts;
        private List<PickedQuantity> records;
        private int selectedTabIndex;
        private bool canGo;
        private string pickerName;
        private string earnings;
        private PickerData picker;
        private HouseView selectedHouse;

        public PickingKioskViewModel(IRequestDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
            // StyleManager.ApplicationTheme is static, so this touch theme applies to every
            // Telerik control in the application, not only this view.
            StyleManager.ApplicationTheme = new Windows8TouchTheme();
            // This constructor creates the timer without starting it. UpdateTimer arms it, and the
            // callback runs on a thread-pool thread and hands Reset to the UI thread.
            timer = new Timer((c) =>
                {
                    // Reset changes bound properties and the ObservableCollection of houses, which
                    // must only be touched on the UI thread, so the call cannot run directly on
                    // the timer thread.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(Reset));
                });
        }

        public override string Title
        {
            get
            {
                // Shows today's long date only while a picker is signed in; otherwise the title is
                // empty.
                return picker != null ? DateTime.Now.Date.ToLongDateString() : "";
            }
        }

        public void Show()
        {
            base.Show();
            this.shell.ShowInFullPanel(this, true);
        }

        public void ShowEmployees(List<PickerData> employees)
        {
            this.employees = employees;
            // Strips leading zeros from each sticker in place on the caller's objects. Go compares
            // typed text against these trimmed stickers, so sticker "00123" matches only when
            // "123" is typed.
            employees.ForEach(p => p.Sticker = p.Sticker.TrimStart('0'));
            // CanGo is also recomputed in the Filter setter, because the employee list and the
            // typed code can arrive in either order.
            CanGo = !string.IsNullOrWhiteSpace(Filter) && employees.Count > 0;
        }

        public void ShowHouses(List<HouseData> houses)
        {
            this.houses.Clear();
            foreach (var house in houses)
            {
                this.houses.Add(new HouseView(house));
            }
        }

        /// <summary>
        /// Only stores the list. ShowRecords loops over it for every house, so it must be set
        /// before ShowRecords runs whenever any house exists.
        /// </summary>
        public void ShowProducts(List<ProductData> products)
        {
            this.allProducts = products;
        }

        public Action<PickerData> EmployeeSelected { get; set; }
        public Action<List<PickedQuantity>> SaveRecords { get; set; }
        public Action<PickerData> UpdateTime { get; set; }
        public Action<PickerData, bool> FinishTime { get; set; }

        /// <summary>
        /// Rebuilds every house's product list from the signed-in picker's records and totals the
        /// weight and value across all houses.
        /// </summary>
        public void ShowRecords(List<PickedQuantity> records)
        {
            this.records = records;

            allProductViews.Clear();
            // Groups records by house; a house without records gets an empty dictionary, so each
            // of its products gets a ProductView with no PickedQuantity.
            var lookup = records.ToLookup(r => r.HouseGuid);
            decimal weight = 0;
            decimal value = 0;
            foreach (var houseView in Houses)
            {
                Dictionary<Guid, PickedQuantity> dct;
                if (lookup.Contains(houseView.House.Guid))
                {
                    // A house counts as used only if one of its records has a positive quantity;
                    // records at zero do not mark it.
                    houseView.IsUsed = lookup[houseView.House.Guid].Any(r => r.Quantity > 0);
                    // Two records for the same product in one house make ToDictionary throw an
                    // ArgumentException.
                    dct = lookup[houseView.House.Guid].ToDictionary(p => p.ProductGuid);
                }
                else
                {
                    houseView.IsUsed = false;
                    dct = new Dictionary<Guid, PickedQuantity>();
                }

                List<ProductView> productViews = new List<ProductView>();
                foreach (var product in allProducts)
                {
                    PickedQuantity pickedQuantity = null;
                    dct.TryGetValue(product.Guid, out pickedQuantity);
                    productViews.Add(new ProductView(houseView.House.Guid, product, pickedQuantity));
                    if (pickedQuantity != null)
                    {
                        // Example: weight 0.5 and quantity 10 adds 5 to the weight total; the
                        // totals are not reset between houses.
                        weight += product.Weight * pickedQuantity.Quantity;
                        value += product.PickingValue * pickedQuantity.Quantity;
                    }
                }

                // Descending on a bool puts products with an existing record first, then orders by
                // the product's Order value.
                houseView.ProductViews = productViews.OrderByDescending(v => v.PickedQuantity != null)
                                                .ThenBy(p => p.Product.Order)
                                                .ToList();

                this.allProductViews.AddRange(houseView.ProductViews);
            }

            // ToList snapshots the houses before Clear. Without it the lazy ordering would
            // enumerate a collection that has already been emptied.
            var orderBy = this.Houses.ToList()
                .OrderByDescending(h => h.IsUsed)
                .ThenBy(h => h.Name);

            this.Houses.Clear();
            foreach (var houseView in orderBy)
            {
                this.Houses.Add(houseView);
            }

            Earnings = string.Format("{0}  {1}", weight.ToWeightString(), value.ToCurrencyString());
        }

        public string Filter
        {
            get { return filter; }
            set
            {
                if (value == filter)
                    return;
                filter = value;
                NotifyOfPropertyChange(() => Filter);
                // CanGo needs both a non-blank code and at least one loaded employee.
                CanGo = !string.IsNullOrWhiteSpace(value) && employees != null && employees.Count > 0;
            }
        }

        public int SelectedTabIndex
        {
            get { return selectedTabIndex; }
            set
            {
                if (value == selectedTabIndex)
                    return;
                selectedTabIndex = value;
                NotifyOfPropertyChange(() => SelectedTabIndex);
            }
        }

        public bool CanGo
        {
            get { return canGo; }
            set
            {
                if (value.Equals(canGo))
                    return;
                canGo = value;
                NotifyOfPropertyChange(() => CanGo);
            }
        }

        public void Go()
        {
            // Matching is exact apart from case. If there is no match or no employee list yet,
            // nothing happens.
            var employee = employees == null ? null : employees.FirstOrDefault(p => p.Sticker.Equals(filter, StringComparison.OrdinalIgnoreCase));
            if (employee != null)
            {
                var action = EmployeeSelected;
                // With no EmployeeSelected handler assigned, the picker is not signed in at all.
                // The handler runs before the picker field, tab and name are set.
                if (action != null)
                {
                    action(employee);
                    picker = employee;
                    SelectedTabIndex = 1;
                    PickerName = string.Format("{0} {1}", employee.Forename, employee.Surname);
                    NotifyOfPropertyChange(() => Title);
                    UpdateTimer();
                }
            }
        }

        private void UpdateTimer()
        {
            // Due time two minutes with a period of -1 ms, so it fires once. Each call restarts
            // the countdown, so two minutes without activity triggers Reset.
            timer.Change(TimeSpan.FromMinutes(2), TimeSpan.FromMilliseconds(-1));
        }

        public string PickerName
        {
            get { return pickerName; }
            set
            {
                if (value == pickerName)
                    return;
                pickerName = value;
                NotifyOfPropertyChange(() => PickerName);
            }
        }

        public string Earnings
        {
            get { return earnings; }
            set
            {
                if (value == earnings)
                    return;
                earnings = value;
                NotifyOfPropertyChange(() => Earnings);
            }
        }

        public ObservableCollection<HouseView> Houses
        {
            get { return houses; }
        }

        public HouseView SelectedHouse
        {
            get { return selectedHouse; }
            set
            {
                if (Equals(value, selectedHouse))
                    return;
                selectedHouse = value;
                NotifyOfPropertyChange(() => SelectedHouse);

                // Shows the selected house's products. This is null after Reset, or when
                // ShowRecords has not filled the house.
                ProductViews = value == null ? null : value.ProductViews;

                UpdateTimer();
            }
        }

        /// <summary>
        /// Builds PickedQuantity records from the ProductViews with new counts and passes them to
        /// SaveRecords. Returns true only when something was sent. The lazy query is enumerated
        /// twice, by Any and by foreach.
        /// </summary>
        private bool UpdateItems()
        {
            var dirty = allProductViews.Where(pv => pv.IsDirty);
            var action = SaveRecords;
            if (dirty.Any() && action != null)
            {
                var saveRecords = new List<PickedQuantity>();
                foreach (var productView in dirty)
                {
                    var pickedQuantity = productView.PickedQuantity;
                    // A product with no existing record gets a new record for the signed-in picker
                    // dated today. An existing record is changed in place and its quantity added
                    // to.
                    if (pickedQuantity == null)
                    {
                        pickedQuantity = new PickedQuantity();
                        pickedQuantity.HouseGuid = productView.House;
                        pickedQuantity.PickerGuid = this.picker.Guid;
                        pickedQuantity.Date = DateTime.Now.Date;
                        pickedQuantity.ProductGuid = productView.Product.Guid;
                        pickedQuantity.ProductAuditGuid = productView.Product.ProductAuditGuid;
                    }

                    // Crates count only for products that show crates; a null CrateQuantity makes
                    // crates count as zero. Example: 3 crates of 12 plus 5 punnets adds 41.
                    pickedQuantity.Quantity += productView.HasCrates == Visibility.Visible ? productView.CrateCount*productView.Product.CrateQuantity.GetValueOrDefault(0) : 0;
                    pickedQuantity.Quantity += productView.PunnetCount;
                    saveRecords.Add(pickedQuantity);
                }

                action(saveRecords);

                return true;
            }
            return false;
        }

        public void Complete()
        {
            // Tab 0 means no picker is signed in, so there is nothing to save and no Reset either.
            if (SelectedTabIndex == 0)
                return;

            var updateTimeAction = UpdateTime;
            // UpdateTime is called only when records were actually sent to SaveRecords.
            if (UpdateItems() && updateTimeAction != null)
            {
                updateTimeAction(picker);
            }

            Reset();
        }

        public void Finished()
        {
            if (SelectedTabIndex == 0)
                return;

            // FinishTime runs whether or not anything was saved, and the flag tells the handler
            // which case applies.
            var updated = UpdateItems();
            var finishedAction = FinishTime;
            if (finishedAction != null)
            {
                finishedAction(picker, updated);
            }

            Reset();
        }

        public void Cancel()
        {
            Reset();
        }

        private void Reset()
        {
            // Disables the timer so it cannot fire again for this session.
            timer.Change(-1, -1);
            SelectedTabIndex = 0;
            this.picker = null;
            NotifyOfPropertyChange(() => Title);

            // Clearing the filter also sets CanGo to false through the Filter setter.
            Filter = string.Empty;
            Earnings = string.Empty;

            foreach (var house in this.Houses)
            {
                house.IsUsed = false;
                // Clearing each house's list drops the previous picker's ProductViews, so no
                // counts carry over to the next sign-in.
                house.ProductViews = null;
            }

            // Clearing SelectedHouse also sets ProductViews to null through its setter; the setter
            // returns early if no house was selected.
            SelectedHouse = null;
            this.records = null;
            allProductViews.Clear();
        }

        /// <summary>
        /// Every count change restarts the inactivity timer, as do the three methods below.
        /// </summary>
        public void Add(ProductView product)
        {
            product.Add();
            UpdateTimer();
        }

        public void AddCrate(ProductView product)
        {
            product.AddCrate();
            UpdateTimer();
        }

        public void Remove(ProductView product)
        {
            product.Remove();
            UpdateTimer();
        }

        public void RemoveCrate(ProductView product)
        {
            product.RemoveCrate();
            UpdateTimer();
        }

        public List<ProductView> ProductViews
        {
            get { return productViews; }
            set
            {
                if (Equals(value, productViews))
                    return;
                productViews = value;
                NotifyOfPropertyChange(() => ProductViews);
            }
        }
    }

    /// <summary>
    /// Wraps a HouseData for binding. Only IsUsed raises change notification; assigning
    /// ProductViews does not.
    /// </summary>
    public class HouseView : INotifyPropertyChanged
    {
        private readonly HouseData house;
        private bool isUsed;

        public List<ProductView> ProductViews { get; set; }

        public HouseView(HouseData house)
        {
            this.house = house;
        }

        public string Name
        {
            get { return house.Name; }
        }

        public bool IsUsed
        {
            get { return isUsed; }
            set
            {
                isUsed = value;
                OnPropertyChanged("IsUsed");
            }
        }

        public HouseData House
        {
            get { return house; }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// One product in one house. It holds the crate and punnet counts entered in this session, kept
    /// apart from any existing PickedQuantity, which UpdateItems later adds to.
    /// </summary>
    public class ProductView : INotifyPropertyChanged
    {
        private readonly ProductData product;
        private readonly Guid house;
        private readonly PickedQuantity pickedQuantity;
        private int crateCount;
        private int punnetCount;

        public ProductView(
            Guid house,
            ProductData product,
            PickedQuantity pickedQuantity)
        {
            this.house = house;
            this.product = product;
            this.pickedQuantity = pickedQuantity;
            HasCrates = product.HasCrate
                ? Visibility.Visible
                : Visibility.Hidden;

            if (pickedQuantity != null)
            {
                if (product.HasCrate)
                {
                    // Splits the existing quantity into whole crates and leftover punnets.
                    // Example: 30 with a crate quantity of 12 gives 2 crates and 6 punnets.
                    var crates = pickedQuantity.Quantity / product.CrateQuantity.GetValueOrDefault(0);
                    var punnets = pickedQuantity.Quantity - product.CrateQuantity.GetValueOrDefault(0)*crates;
                    Info = string.Format("{0} crates, {1} punnets", crates, punnets);
                }
                else
                {
                    Info = string.Format("{0} units", pickedQuantity.Quantity);
                }
            }
        }

        public Guid House
        {
            get { return house; }
        }

        public bool IsExistingValue
        {
            // True when a record exists and no counts were entered in this session; the setter
            // ignores any value.
            get {return !IsDirty && PickedQuantity != null; }
            set {}
        }

        public ProductData Product
        {
            get { return product; }
        }

        public PickedQuantity PickedQuantity
        {
            get { return pickedQuantity; }
        }

        public string Name
        {
            get { return product.Name; }
        }

        public void Add()
        {
            PunnetCount++;
        }

        public void Remove()
        {
            if (PunnetCount > 0)
                PunnetCount--;
        }

        public void AddCrate()
        {
            CrateCount++;
        }

        public void RemoveCrate()
        {
            if (CrateCount > 0)
                CrateCount--;
        }

        public Visibility HasCrates {get;set;}
        public string Info {get;set;}

        public bool IsDirty
        {
            // Only counts entered in this session make a product dirty; an existing recorded
            // quantity does not.
            get { return crateCount > 0 || punnetCount > 0; } 
            set {}
        }

        /// <summary>
        /// Recomputed by the CrateCount and PunnetCount setters from this session's counts only.
        /// UpdateItems does not read it.
        /// </summary>
        public int Quantity { get; set; }

        public int CrateCount
        {
            get { return crateCount; }
            set
            {
                crateCount = value;
                OnPropertyChanged("CrateCount");
                // Raises change notification for each computed property that depends on the crate
                // count, so bound buttons and flags refresh.
                OnPropertyChanged("CanRemoveCrate");
                OnPropertyChanged("CanAddCrate");
                OnPropertyChanged("IsDirty");
                OnPropertyChanged("IsExistingValue");

                // Example: 2 crates of 12 plus 3 punnets gives 27; a product without crates uses
                // only the punnets.
                this.Quantity = product.HasCrate 
                    ? crateCount * product.CrateQuantity.GetValueOrDefault(0) + this.PunnetCount 
                    : this.PunnetCount;
            }
        }

        public int PunnetCount
        {
            get { return punnetCount; }
            set
            {
                punnetCount = value;
                OnPropertyChanged("PunnetCount");
                OnPropertyChanged("CanRemove");
                OnPropertyChanged("CanAdd");
                OnPropertyChanged("IsDirty");
                OnPropertyChanged("IsExistingValue");

                this.Quantity = product.HasCrate 
                    ? this.CrateCount * product.CrateQuantity.GetValueOrDefault(0) + punnetCount 
                    : punnetCount;
            }
        }

        public bool CanAdd
        {
            // The 100-punnet and 20-crate limits apply only through these flags; Add and AddCrate
            // themselves do not check them.
            get { return PunnetCount < 100; }
            set { }
        }

        public bool CanRemove
        {
            get { return PunnetCount > 0; }
            set { }
        }

        public bool CanAddCrate
        {
            get { return CrateCount < 20; }
            set { }
        }

        public bool CanRemoveCrate
        {
            get { return CrateCount > 0; }
            set { }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
