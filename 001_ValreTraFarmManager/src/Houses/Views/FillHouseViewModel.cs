/*
 * Backs the modal form that records a new fill cycle for a house. The constructor requests active
 * houses, cycle types, suppliers and crop plans through the dispatcher, and each callback fills
 * one list for the form. Choosing a house fetches its past cycles to find the latest fill date,
 * which drives the Info text, CanSave and the under-21-days confirmation in Save. Save copies the
 * form fields into an AddCycleRequest and sets isSaving until the dispatcher answers; on success
 * it hands the new cycle to the cycleAdded callback and closes the modal.
 */
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Planning.Data;
using ValreTra.FarmManager.Planning.Service;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;

namespace ValreTra.FarmManager.Houses.Views
{
    public class FillHouseViewModel : ModalViewModelBase
    {
        private readonly IRequestDispatcher dispatcher;
        private string info;
        /// <summary>
        /// Called with the created cycle once a save succeeds, before the modal closes.
        /// </summary>
        private readonly Action<HouseCycleData> cycleAdded;
        /// <summary>
        /// Fill date of the house's most recent cycle, or null when no house is chosen, none is
        /// loaded yet, or the house has no cycles.
        /// </summary>
        private DateTime? lastFilledDate;
        private List<HouseData> houses;
        private HouseData selectedHouse;
        private List<SupplierData> casingSuppliers;
        private List<SupplierData> compostSuppliers;
        private int? area = null;
        private decimal? compostWeight = null;
        private SupplierData compostSupplier;
        private string spawn;
        private bool hasSupplement;
        private SupplierData casingSupplier;
        private string notes;
        /// <summary>
        /// Defaults to today's date with the time stripped.
        /// </summary>
        private DateTime fillDate = DateTime.Now.Date;
        private decimal? moisture = null;
        /// <summary>
        /// True from the moment a save request is sent until its answer arrives; it blocks a second
        /// save and cancelling.
        /// </summary>
        private bool isSaving = false;
        private List<CropPlan> cropPlans;
        private DateTime startPickingDate;
        private CropPlan cropPlan;

        public FillHouseViewModel(IRequestDispatcher dispatcher, Action<HouseCycleData> cycleAdded)
        {
            this.dispatcher = dispatcher;
            // Only active houses are offered; on an error the list stays null.
            dispatcher.Execute<GetHousesRequest, GetHousesResponse>(new GetHousesRequest() { ActiveOnly = true }, (req, res, ex) =>
            {
                if (ex != null)
                    return;
                Houses = res.Houses;
            });
            dispatcher.Execute<GetCycleTypesRequest, GetCycleTypesResponse>(new GetCycleTypesRequest(), (req, res, ex) =>
            {
                if (ex != null)
                    return;
                // CycleTypes is an auto-property, so the change has to be raised by hand here.
                CycleTypes = res.Types;
                NotifyOfPropertyChange("CycleTypes");
            });
            dispatcher.Execute<GetSuppliersRequest, GetSuppliersResponse>(new GetSuppliersRequest(), (req, res, ex) =>
            {
                if (ex != null)
                    return;
                // Suppliers are split by type: compost suppliers feed the compost list and peat
                // suppliers feed the casing list, so suppliers of any other type appear in neither
                // list.
                CompostSuppliers = res.Suppliers.Where(s => s.Type == SupplierType.Compost).ToList();
                CasingSuppliers = res.Suppliers.Where(s => s.Type == SupplierType.Peat).ToList();
            });
            dispatcher.Execute<GetCropPlansRequest, GetCropPlansResponse>(new GetCropPlansRequest(), (req, res, ex) =>
            {
                // Unlike the other callbacks this one does not check ex; a null response leaves
                // CropPlans null.
                CropPlans = res?.Plans;
            });
            this.cycleAdded = cycleAdded;
        }
        public List<string> CycleTypes { get; set; }
        public string Type { get; set; }

        public override void Show()
        {
            base.Show();
            // The base class supplies shell; the form is opened as a modal.
            shell.ShowInModal(this, true);
        }

        public List<HouseData> Houses
        {
            get { return houses; }
            set
            {
                houses = value;
                NotifyOfPropertyChange("Houses");
            }
        }

        public HouseData SelectedHouse
        {
            get { return selectedHouse; }
            set
            {
                selectedHouse = value;
                NotifyOfPropertyChange("SelectedHouse");
                NotifyOfPropertyChange("CanAdd");

                // Loads the last fill date for the new house, or clears it when the value is null.
                RefreshHouseInfo(value);

                if (selectedHouse != null)
                {
                    // Prefills Area from the house; the Area setter also raises CanSave.
                    Area = selectedHouse.Area;
                }
                else
                {
                    Area = null;
                }
            }
        }

        public DateTime StartPickingDate
        {
            get { return startPickingDate; }
            set
            {
                // Skips the notification when the date is unchanged. If it is never set, the field
                // keeps default(DateTime), and Save sends that value.
                if (value.Equals(startPickingDate))
                    return;
                startPickingDate = value;
                base.NotifyOfPropertyChange(() => StartPickingDate);
            }
        }

        /// <summary>
        /// Clears the old house's Info and last fill date before asking for the new house's cycles,
        /// so nothing from the previous house stays shown while the request is pending.
        /// </summary>
        private void RefreshHouseInfo(HouseData value)
        {
            Info = null;
            lastFilledDate = null;
            if (value == null)
                return;
            dispatcher.Execute<GetHouseCyclesRequest, GetHouseCyclesResponse>(new GetHouseCyclesRequest() { House = value.Guid }, (req, res, ex) =>
            {
                if (ex != null)
                    return;
                // With no cycles, lastFilledDate stays null, so CanSave applies no date limit and
                // Save shows no confirmation.
                if (res.Cycles == null || res.Cycles.Count == 0)
                {
                    Info = "No previous cycles";
                    return;
                }
                // Latest cycle by fill date; CanSave and Info both depend on it.
                var r = res.Cycles.OrderByDescending(c => c.FillDate).First();
                lastFilledDate = r.FillDate;
                NotifyOfPropertyChange("CanSave");
                UpdateInfo();
            });
        }

        private void UpdateInfo()
        {
            if (lastFilledDate.HasValue)
            {
                // The day count is FillDate minus the last fill date in whole days. For example, a
                // last fill on 1 March and a fill date of 22 March show "21 days since last
                // filled".
                Info = String.Format("Last filled: {0} ({1} days since last filled) ", lastFilledDate.Value.ToShortDateString(),
                        (FillDate.Date - lastFilledDate.Value).Days);
            }
            else
            {
                Info = "No previous fill date";
            }
        }

        public DateTime FillDate
        {
            get
            {
                return fillDate;
            }
            set
            {
                fillDate = value;
                NotifyOfPropertyChange("FillDate");
                NotifyOfPropertyChange("CanSave");
                // Recomputes Info so the day count follows the newly chosen fill date.
                UpdateInfo();
            }
        }

        public int? Area
        {
            get { return area; }
            set
            {
                area = value;
                // Also raises WeightPerArea, since that value changes with area.
                NotifyOfPropertyChange("WeightPerArea");
                NotifyOfPropertyChange("Area");
                NotifyOfPropertyChange("CanSave");
            }
        }

        public decimal? CompostWeight
        {
            get { return compostWeight; }
            set
            {
                compostWeight = value;
                // Also raises WeightPerCompost alongside the weight itself.
                NotifyOfPropertyChange("WeightPerCompost");
                NotifyOfPropertyChange("CompostWeight");
                NotifyOfPropertyChange("CanSave");
            }
        }

        public SupplierData CompostSupplier
        {
            get { return compostSupplier; }
            set
            {
                compostSupplier = value;
                NotifyOfPropertyChange("CompostSupplier");
                NotifyOfPropertyChange("CanSave");
            }
        }

        public string Spawn
        {
            get { return spawn; }
            set
            {
                spawn = value;
                NotifyOfPropertyChange("Spawn");
                NotifyOfPropertyChange("CanSave");
            }
        }
        public bool HasSupplement
        {
            get { return hasSupplement; }
            set
            {
                hasSupplement = value;
                NotifyOfPropertyChange("HasSupplement");
                NotifyOfPropertyChange("CanSave");
            }
        }
        public SupplierData CasingSupplier
        {
            get { return casingSupplier; }
            set
            {
                casingSupplier = value;
                NotifyOfPropertyChange("CasingSupplier");
                NotifyOfPropertyChange("CanSave");
            }
        }

        public string Notes
        {
            get { return notes; }
            set
            {
                notes = value;
                NotifyOfPropertyChange("Notes");
                NotifyOfPropertyChange("CanSave");
            }
        }

        public List<SupplierData> CasingSuppliers
        {
            get { return casingSuppliers; }
            set
            {
                casingSuppliers = value;
                NotifyOfPropertyChange("CasingSuppliers");
            }
        }

        public List<SupplierData> CompostSuppliers
        {
            get { return compostSuppliers; }
            set
            {
                compostSuppliers = value;
                NotifyOfPropertyChange("CompostSuppliers");
            }
        }

        /// <summary>
        /// The active crop plans; the one chosen is laid out over the new cycle from its fill date.
        /// </summary>
        public List<CropPlan> CropPlans
        {
            get { return cropPlans; }
            set
            {
                cropPlans = value;
                NotifyOfPropertyChange("CropPlans");
            }
        }

        public CropPlan CropPlan
        {
            get { return cropPlan; }
            set
            {
                cropPlan = value;
                NotifyOfPropertyChange("CropPlan");
            }
        }

        public string Info
        {
            get { return info; }
            set
            {
                info = value;
                NotifyOfPropertyChange("Info");
            }
        }

        public decimal? Moisture
        {
            get { return moisture; }
            set
            {
                // Unlike the other form fields, this setter does not raise CanSave.
                moisture = value;
                NotifyOfPropertyChange("Moisture");
            }
        }
        #region Commands

        public bool CanSave
        {
            get
            {
                // Needs a chosen house, no save in flight, and a fill date strictly after the last
                // one. For example, with a last fill on 10 May, a fill date of 10 May gives false
                // and 11 May gives true. With no known last fill, any date passes.
                return selectedHouse != null && !isSaving && (!lastFilledDate.HasValue || lastFilledDate.Value < fillDate);
            }
            // Ignores any assigned value; the getter always computes the result.
            set
            {
                
            }
        }
        

        public void Save()
        {
            if (isSaving)
                return;
            // Fills fewer than 21 days after the previous one need confirmation. For example, a
            // last fill on 1 June and a fill date of 15 June give a diff of 14, so the prompt says
            // 14 days. Answering No returns before any state changes.
            if (lastFilledDate.HasValue)
            {
                var diff = fillDate.Date - lastFilledDate.Value.Date;
              
                if (diff.TotalDays < 21)
                {
                    if (MessageBox.Show(
                        String.Format("It has only been {0} days since this house was last filled. Are you sure you want to fill it again? Maybe you mean to update the existing cycle instead?", (int)diff.TotalDays), 
                        "Are these details correct?", 
                        MessageBoxButton.YesNo) == MessageBoxResult.No) {
                        return;
                    }
                }
            }
            // Set before the request is sent, so CanSave and CanCancel turn false and the form can
            // be neither saved again nor closed while waiting.
            isSaving = true;
            NotifyOfPropertyChange("CanSave");
            NotifyOfPropertyChange("CanCancel");
            AddCycleRequest req = new AddCycleRequest();
            req.House = SelectedHouse;

            req.CompostHasSupplement = HasSupplement;
            req.Area = Area;
            req.CasingSupplier = CasingSupplier;
            req.CompostSupplier = CompostSupplier;
            req.CompostWeight = CompostWeight;
            // Sends only the date part of the fill date.
            req.FillDate = FillDate.Date;
            req.Notes = Notes;
            req.Spawn = Spawn;
            req.Moisture = Moisture;
            req.StartPicking = StartPickingDate;
            req.Type = Type;
            req.CropPlan = CropPlan;
            dispatcher.Execute<AddCycleRequest, AddCycleResponse>(req, (rq, res, ex) =>
            {
                // On failure the flag is cleared so the user can retry or cancel; the modal stays
                // open.
                if (ex != null)
                {
                    isSaving = false;
                    NotifyOfPropertyChange("CanSave");
                    NotifyOfPropertyChange("CanCancel");
                    MessageBox.Show("The cycle could not be saved.");
                    return;
                }
                // The caller receives the new cycle before the modal closes.
                cycleAdded(res.Cycle);
                isSaving = false;
                NotifyOfPropertyChange("CanSave");
                NotifyOfPropertyChange("CanCancel");
                this.shell.CloseModalView(true);
            });
        }

        #endregion
        #region Commands

        public bool CanCancel
        {
            get
            {
                // Cancelling is blocked only while a save is in flight.
                return !isSaving;
            }
            set
            {
                
            }
        }

        public void Cancel()
        {
            // Also guarded here, so a direct call during a save does nothing.
            if (isSaving)
                return;
            this.shell.CloseModalView(true);
        }

        #endregion
    }
}
