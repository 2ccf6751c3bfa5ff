/*
 * Turns house estimates and actual picks into calendar appointments for the loaded date range.
 * Show sets a two-week range and raises LoadData, and the caller answers through Show(estimates,
 * actuals). BuildAppointments runs again whenever that data, either filter list or a filter tick
 * changes. The shown flag keeps the two date setters from raising LoadData while Show sets them,
 * so the range loads once, and later date edits reload it. Editing an estimate and applying a crop
 * plan go through the dispatcher and reload the range when they succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Telerik.Windows.Controls;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Planning.Data;
using ValreTra.FarmManager.Planning.Service;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Planning.Views
{
    /// <summary>
    /// The house plan: one appointment per house, day and product type with the estimated and the
    /// picked weight, for the houses and product types ticked in the filters. The selected
    /// appointment's day opens the daily estimate editor, and its cycle can be laid out again from a
    /// crop plan.
    /// </summary>
    public class HousePlanViewModel : ViewModelBase, IHousePlanView
    {
        private readonly IRequestDispatcher dispatcher;
        /// <summary>
        /// Both lists hold HouseEstimate items, and Show never leaves either of them null.
        /// </summary>
        private List<HouseEstimate> estimates = new List<HouseEstimate>();
        private List<HouseEstimate> actuals = new List<HouseEstimate>();
        /// <summary>
        /// The house keys are house Guids as strings, and the product type keys are type codes.
        /// </summary>
        private List<FilterItem> houses = new List<FilterItem>();
        private List<FilterItem> productTypes = new List<FilterItem>();
        private List<HousePlanAppointment> appointments = new List<HousePlanAppointment>();
        private HousePlanAppointment selectedAppointment;
        private List<CropPlan> cropPlans = new List<CropPlan>();
        private CropPlan selectedCropPlan;
        /// <summary>
        /// Both dates are default values until Show sets them.
        /// </summary>
        private DateTime fromDate;
        private DateTime toDate;
        private bool shown;
        private bool housesFilterOpen;
        private bool productTypesFilterOpen;

        public HousePlanViewModel(IRequestDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public override string Title => Locale.Current.GetText("HOUSE_PLAN");

        /// <summary>
        /// Shows the coming two weeks; the crop plans are loaded for laying a cycle out again.
        /// </summary>
        public override void Show()
        {
            // This is cleared first so the two date assignments below do not each raise LoadData.
            shown = false;
            base.Show();
            shell.ResetContentPanel();
            shell.ShowInContentPanel(this);

            FromDate = DateTime.Now.Date;
            // Thirteen days on gives fourteen days counting today, for example the 1st to the
            // 14th.
            ToDate = FromDate.AddDays(13);
            LoadData?.Invoke(FromDate, ToDate);
            shown = true;

            // The crop plans load on their own; after a failure CropPlans keeps its previous list,
            // which is empty at first.
            dispatcher.Execute<GetCropPlansRequest, GetCropPlansResponse>(new GetCropPlansRequest(), (req, res, ex) =>
            {
                if (ex == null)
                    CropPlans = res.Plans;
            });
        }

        public void Setup(List<ProductType> productTypes)
        {
            // Every item starts ticked and rebuilds the appointments when it is ticked or
            // unticked.
            ProductTypes = productTypes.Select(t => new FilterItem(t.Code, t.Description, BuildAppointments)).ToList();
        }

        public void Setup(List<HouseData> houses)
        {
            // The Guid string key matches the HouseGuid.ToString() comparison in
            // BuildAppointments.
            Houses = houses.Select(h => new FilterItem(h.Guid.ToString(), h.Name, BuildAppointments)).ToList();
        }

        public Action<DateTime, DateTime> LoadData { get; set; }

        public void Show(List<HouseEstimate> estimates, List<HouseEstimate> actuals)
        {
            // A null list is treated as empty.
            this.estimates = estimates ?? new List<HouseEstimate>();
            this.actuals = actuals ?? new List<HouseEstimate>();
            BuildAppointments();
        }

        /// <summary>
        /// Estimates and actuals meet on house, day and type. A weight is per tonne times the
        /// cycle's compost weight plus per metre times its area.
        /// </summary>
        private void BuildAppointments()
        {
            // ToDictionary throws on a duplicate key, so the house keys and the type codes must
            // each be unique.
            var houseNames = Houses.ToDictionary(h => h.Key, h => h.Name);
            var typeNames = ProductTypes.ToDictionary(t => t.Key, t => t.Name);
            // Only unticked keys are hidden, so an item whose house or type is missing from the
            // filters still shows.
            var hiddenHouses = new HashSet<string>(Houses.Where(h => !h.IsSelected).Select(h => h.Key));
            var hiddenTypes = new HashSet<string>(ProductTypes.Where(t => !t.IsSelected).Select(t => t.Key));

            // Each estimate adds only to Estimate and each actual only to Actual, so summing a
            // group gives both totals.
            var all = estimates.Select(e => new { Item = e, Estimate = Weight(e), Actual = 0m })
                .Concat(actuals.Select(a => new { Item = a, Estimate = 0m, Actual = Weight(a) }));

            Appointments = all
                .Where(x => !hiddenHouses.Contains(x.Item.HouseGuid.ToString()) && !hiddenTypes.Contains(x.Item.Type ?? string.Empty))
                .GroupBy(x => new { x.Item.HouseGuid, x.Item.Date, x.Item.Type })
                .Select(g =>
                {
                    // A house missing from the filter list gets an empty name.
                    var house = houseNames.TryGetValue(g.Key.HouseGuid.ToString(), out var name) ? name : string.Empty;
                    // The type code itself is shown when it has no description, and a null type
                    // shows nothing.
                    var product = g.Key.Type != null && typeNames.TryGetValue(g.Key.Type, out var type) ? type : g.Key.Type;
                    return new HousePlanAppointment
                    {
                        HouseGuid = g.Key.HouseGuid,
                        House = house,
                        Start = g.Key.Date,
                        End = g.Key.Date.AddDays(1),
                        Subject = $"{house} {product}: Estimate {decimal.Round(g.Sum(x => x.Estimate), 1)}, Actual {decimal.Round(g.Sum(x => x.Actual), 1)}",
                        Cycle = g.First().Item.Cycle
                    };
                })
                .OrderBy(a => a.Start).ThenBy(a => a.Subject)
                .ToList();
        }

        private static decimal Weight(HouseEstimate estimate)
        {
            var cycle = estimate.Cycle;
            // An item without a cycle weighs 0.
            if (cycle == null) return 0;

            // For example, 2 per tonne with 100 compost gives 200, plus 3 per metre over 50 gives
            // 150, for 350 in all; a missing compost weight counts as 0.
            return estimate.WeightPerTonne * cycle.CompostWeight.GetValueOrDefault() + estimate.WeightPerMeter * cycle.Area;
        }

        public DateTime FromDate
        {
            get => fromDate;
            set
            {
                // An unchanged date neither notifies nor reloads.
                if (value.Equals(fromDate)) return;
                fromDate = value;
                NotifyOfPropertyChange(() => FromDate);
                if (shown) LoadData?.Invoke(fromDate, toDate);
            }
        }

        public DateTime ToDate
        {
            get => toDate;
            set
            {
                if (value.Equals(toDate)) return;
                toDate = value;
                NotifyOfPropertyChange(() => ToDate);
                if (shown) LoadData?.Invoke(fromDate, toDate);
            }
        }

        public List<FilterItem> Houses
        {
            get => houses;
            private set
            {
                houses = value;
                NotifyOfPropertyChange(() => Houses);
                // A new house list rebuilds at once, so the appointments follow its tick states.
                BuildAppointments();
            }
        }

        public List<FilterItem> ProductTypes
        {
            get => productTypes;
            private set
            {
                productTypes = value;
                NotifyOfPropertyChange(() => ProductTypes);
                BuildAppointments();
            }
        }

        public List<HousePlanAppointment> Appointments
        {
            get => appointments;
            private set
            {
                appointments = value;
                NotifyOfPropertyChange(() => Appointments);
            }
        }

        public HousePlanAppointment SelectedAppointment
        {
            get => selectedAppointment;
            set
            {
                if (Equals(value, selectedAppointment)) return;
                selectedAppointment = value;
                NotifyOfPropertyChange(() => SelectedAppointment);
                // Both actions depend on the selection, so their flags are refreshed here.
                NotifyOfPropertyChange(() => CanEditEstimate);
                NotifyOfPropertyChange(() => CanApplyCropPlan);
            }
        }

        public List<CropPlan> CropPlans
        {
            get => cropPlans;
            private set
            {
                cropPlans = value;
                NotifyOfPropertyChange(() => CropPlans);
            }
        }

        public CropPlan SelectedCropPlan
        {
            get => selectedCropPlan;
            set
            {
                if (Equals(value, selectedCropPlan)) return;
                selectedCropPlan = value;
                NotifyOfPropertyChange(() => SelectedCropPlan);
                NotifyOfPropertyChange(() => CanApplyCropPlan);
            }
        }

        public bool HousesFilterOpen
        {
            get => housesFilterOpen;
            set
            {
                if (value == housesFilterOpen) return;
                housesFilterOpen = value;
                NotifyOfPropertyChange(() => HousesFilterOpen);
            }
        }

        public bool ProductTypesFilterOpen
        {
            get => productTypesFilterOpen;
            set
            {
                if (value == productTypesFilterOpen) return;
                productTypesFilterOpen = value;
                NotifyOfPropertyChange(() => ProductTypesFilterOpen);
            }
        }

        public void FilterHouses()
        {
            // The button toggles the popup, so a second press closes it.
            HousesFilterOpen = !HousesFilterOpen;
        }

        public void FilterProductTypes()
        {
            ProductTypesFilterOpen = !ProductTypesFilterOpen;
        }

        public bool CanEditEstimate => SelectedAppointment != null;

        /// <summary>
        /// Opens the selected appointment's day of its house in the daily estimate editor; the plan's
        /// colours say which grades it shows, both when the cycle has no plan. A save reloads the range.
        /// </summary>
        public void EditEstimate()
        {
            var appointment = SelectedAppointment;
            if (appointment == null) return;

            // The request covers just the appointment's day, its start used as both ends.
            dispatcher.Execute<GetHousePlanRequest, GetHousePlanResponse>(new GetHousePlanRequest(appointment.HouseGuid, appointment.Start, appointment.Start), (req, res, ex) =>
            {
                // After a failure or an empty answer nothing opens.
                var total = ex == null ? res.HouseTotals.FirstOrDefault() : null;
                if (total == null) return;

                var house = new HouseData { Guid = appointment.HouseGuid, Name = appointment.House };
                var plan = total.Cycle.CropPlan;
                new EditDailyEstimateViewModel().Show(house, total, plan?.IsWhites ?? true, plan?.IsChestnuts ?? true, SaveEstimate);
            });
        }

        private void SaveEstimate(HouseTotalData total)
        {
            dispatcher.Execute<SaveDailyEstimateRequest, SaveDailyEstimateResponse>(new SaveDailyEstimateRequest(total), (req, res, ex) =>
            {
                // The range reloads only when the save succeeds, so the new estimate shows up.
                if (ex == null) LoadData?.Invoke(FromDate, ToDate);
            });
        }

        /// <summary>
        /// This needs the appointment to carry a cycle, which appointments made only from items
        /// without one lack.
        /// </summary>
        public bool CanApplyCropPlan => SelectedAppointment?.Cycle != null && SelectedCropPlan != null;

        /// <summary>
        /// Lays the selected appointment's cycle out again from the chosen crop plan, from its fill
        /// date.
        /// </summary>
        public void ApplyCropPlan()
        {
            var cycle = SelectedAppointment?.Cycle;
            var plan = SelectedCropPlan;
            if (cycle == null || plan == null) return;

            // The old and new fill dates are the same, so the plan is laid out again without
            // moving the cycle.
            var request = new AdjustHousePlanRequest { HouseCycle = cycle, CropPlan = plan, OldFillDate = cycle.FillDate, NewFillDate = cycle.FillDate };
            dispatcher.Execute<AdjustHousePlanRequest, AdjustHousePlanResponse>(request, (req, res, ex) =>
            {
                if (ex == null) LoadData?.Invoke(FromDate, ToDate);
            });
        }
    }

    /// <summary>
    /// One house's estimated and picked weight of one product type on one day, as an appointment
    /// over that day.
    /// </summary>
    public class HousePlanAppointment : Appointment
    {
        public Guid HouseGuid { get; set; }
        public string House { get; set; }
        /// <summary>
        /// This is the cycle of the group's first item, an estimate's when the group has one.
        /// </summary>
        public HouseCycleData Cycle { get; set; }
    }

    /// <summary>
    /// A house or product type in a filter list; ticking or unticking it calls Changed.
    /// </summary>
    public class FilterItem : PropertyChangedBase
    {
        private readonly System.Action changed;
        /// <summary>
        /// Items start ticked so that everything shows until the user filters.
        /// </summary>
        private bool isSelected = true;

        public FilterItem(string key, string name, System.Action changed)
        {
            Key = key;
            Name = name;
            this.changed = changed;
        }

        public string Key { get; }
        public string Name { get; }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (value == isSelected) return;
                isSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
                // The callback runs after the notice, so a rebuild sees the new tick state.
                changed?.Invoke();
            }
        }
    }
}
