/*
 * Lets a user review and edit one picker's pay record: Display copies the record's detail lines
 * and time entries into observable collections and seeds the totals from the record's stored
 * figures. Each loaded or added item is subscribed to, so any edit to a detail line or time entry
 * reruns RefreshValues. RefreshValues re-sums value, weight, bonus and statutory amounts, splits
 * the minutes into basic time and overtime using the work type, and writes the totals back onto
 * Record. Changing the top-up recomputes actual pay and variance. DoSave copies the collections
 * back into Record, derives hourly rates and hands the record plus any removed detail lines to the
 * Save callback, while DoDelete asks for confirmation before calling Delete. Display must run
 * before any edit, since the recalculations write to Record, and Close unsubscribes from the
 * items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using ValreTra.FarmManager.UI;
using Caliburn.Micro;
using System.Windows;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Configuration.Data;

namespace ValreTra.FarmManager.Picking.Views
{
    public class PayRecordViewModel : ViewModelBase, IPayRecordView
    {
        /// <summary>
        /// Runs the base show logic, then places this view model in the shell's content panel.
        /// </summary>
        public override void Show()
        {
            base.Show();
            shell.ShowInContentPanel(this, true);
        }

        /// <summary>
        /// Detaches from every detail line and time entry still in the collections, so those items
        /// no longer call RefreshValues on this instance; lines removed through DeleteDetail were
        /// already detached there.
        /// </summary>
        public override void Close()
        {
            base.Close();

            if (this.Details != null)
            {
                foreach (var detail in this.Details)
                {
                    detail.PropertyChanged -= DetailPropertyChanged;
                }
            }

            if (this.Time != null)
            {
                foreach (var timeToRemove in this.Time)
                {
                    timeToRemove.PropertyChanged -= TimePropertyChanged;
                }
            }
        }

        /// <summary>
        /// Detail lines removed since the last Display; DoSave passes this list to the Save
        /// callback alongside the record, and Display clears it for the next record.
        /// </summary>
        private readonly List<PayRecordDetailData> deletedDetail = new List<PayRecordDetailData>();

        /// <summary>
        /// Supplied by the owner; DoSave calls it with the updated record and the removed detail
        /// lines, and skips the call when it is null.
        /// </summary>
        public Action<PayRecordData, List<PayRecordDetailData>> Save
        {
            set;
            get;
        }

        /// <summary>
        /// Supplied by the owner; DoDelete calls it with the current record only after the user
        /// confirms.
        /// </summary>
        public Action<PayRecordData> Delete
        {
            set;
            get;
        }

        /// <summary>
        /// Loads a record for editing. The collections are new copies of the record's lists, so
        /// added or removed items reach Record only when DoSave copies them back.
        /// </summary>
        public void Display(PayRecordData record, PickerData picker, List<ProductData> products, WorkTypeData workType)
        {
            this.deletedDetail.Clear();
            this.Record = record;
            this.Picker = picker;
            this.Details = new ObservableCollection<PayRecordDetailData>(record.Details);
            this.WorkType = workType;
            this.Time = new ObservableCollection<PayRecordTime>(record.Time);
            // Stored figures are shown as they are, with missing values as zero, until an edit
            // triggers RefreshValues.
            this.Variance = record.Variance.GetValueOrDefault();
            this.Calculated = record.Target.GetValueOrDefault();
            this.TotalValue = record.TotalValue.GetValueOrDefault();

            // The auto properties set above raise no notification themselves, so it is raised
            // here; CanDoSave is included so the save guard re-evaluates for the new record.
            this.NotifyOfPropertyChange(() => this.CanDoSave);
            this.NotifyOfPropertyChange(() => this.Record);
            this.NotifyOfPropertyChange(() => this.Picker);
            this.NotifyOfPropertyChange(() => this.Details);
            this.NotifyOfPropertyChange(() => this.WorkType);
            this.NotifyOfPropertyChange(() => this.Time);

            // Subscribing each loaded item means any change to one of its properties triggers a
            // full recalculation.
            foreach (var detail in this.Details)
            {
                detail.PropertyChanged += DetailPropertyChanged;
            }

            foreach (var timeToAdd in this.Time)
            {
                timeToAdd.PropertyChanged += TimePropertyChanged;
            }

            this.Value = record.Value.GetValueOrDefault(0);
            this.Weight = record.Weight.GetValueOrDefault();
            this.BonusValue = record.BonusValue.GetValueOrDefault();
            // Setting Topup recomputes Variance (and Record.Variance) from the Value, BonusValue
            // and Calculated already set above, and recomputes ActualPay, which the next line then
            // replaces with the stored figure.
            this.Topup = record.TopUp.GetValueOrDefault();
            this.ActualPay = record.ActualPay.GetValueOrDefault();
            this.BasicTime = record.Minutes.GetValueOrDefault();
            this.Overtime = record.OvertimeMinutes.GetValueOrDefault();
            this.TotalTime = record.TotalMinutes.GetValueOrDefault();
        }
        /// <summary>
        /// By Caliburn.Micro's naming convention this guards DoSave: saving is allowed only for a
        /// loaded record with a non-empty Guid. The setter discards its value.
        /// </summary>
        public bool CanDoSave
        {
            get
            {
                return this.Record != null && this.Record.Guid != Guid.Empty;
            }
            set
            {
            }
        }
        /// <summary>
        /// Asks the user to confirm with a Yes/No box naming the picker's forename; any answer but
        /// Yes leaves the record alone. Nothing happens when no record is loaded or no Delete
        /// callback is set.
        /// </summary>
        public void DoDelete()
        {
            var record = this.Record;

            var deleteCallback = this.Delete;
            if (record != null && deleteCallback != null)
            {
                if (MessageBox.Show(string.Format("Are you sure you want to delete {0}'s pay record?", this.Picker.Forename), "Delete Pay Record", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                {
                    //uh-oh! Abort, abort!
                    return;
                }
                deleteCallback(record);
            }
        }
        /// <summary>
        /// Copies the edited time entries and detail lines back into Record, replacing what it
        /// held, applies the top-up and actual pay, derives hourly rates, then passes the record
        /// and the removed lines to Save.
        /// </summary>
        public void DoSave()
        {
            Record.Time.Clear();
            Record.Time.AddRange(this.Time);
            Record.Details.Clear();
            Record.Details.AddRange(this.Details);
            Record.TopUp = this.Topup;
            Record.ActualPay = Convert.ToDecimal(this.ActualPay);

            // Value, bonus and top-up taken from the record; the statutory value is not part of
            // this per-hour figure.
            var totalValue = (Record.Value.GetValueOrDefault() + Record.BonusValue.GetValueOrDefault() + Record.TopUp.GetValueOrDefault(0));

            var minutes = Convert.ToDecimal(Record.TotalMinutes.GetValueOrDefault(0));
            // The positive check keeps zero or missing minutes from being divided into; such
            // records get all three hourly rates set to zero.
            if (minutes > 0)
            {
                var minsInHour = new decimal(60);
                // Hours are rounded to two places before dividing: 100 minutes gives 1.67 hours,
                // so a total of 50 yields a ValuePerHour of 29.9401 after rounding to four places.
                var hours = Math.Round(minutes / minsInHour, 2);

                Record.ValuePerHour = Math.Round(totalValue / hours, 4);
                Record.WeightPerHour = Math.Round(Record.TotalWeight.GetValueOrDefault(0) / hours, 4);
                Record.VariancePerHour = Math.Round(Record.Variance.GetValueOrDefault(0) / hours, 4);
            }
            else
            {
                Record.ValuePerHour = 0;
                Record.WeightPerHour = 0;
                Record.VariancePerHour = 0;
            }

            var saveCallback = this.Save;
            if (saveCallback != null)
            {
                saveCallback(Record, deletedDetail);
            }
        }
        /// <summary>
        /// Set only by Display; the recalculation methods write totals onto it and assume it is not
        /// null.
        /// </summary>
        public PayRecordData Record
        {
            get;
            private set;
        }

        public PickerData Picker
        {
            get;
            private set;
        }
        /// <summary>
        /// Bound list of detail lines; each member stays subscribed to DetailPropertyChanged while
        /// it is in the list.
        /// </summary>
        public ObservableCollection<PayRecordDetailData> Details
        {
            get;
            private set;
        }
        public WorkTypeData WorkType
        {
            get;
            private set;
        }

        /// <summary>
        /// Time entries whose Minutes RefreshValues sums to get the raw working time.
        /// </summary>
        public ObservableCollection<PayRecordTime> Time
        {
            get;
            private set;
        }

        /// <summary>
        /// These numeric properties are set both by Display and by RefreshValues; their setters
        /// notify on every assignment, so RefreshValues routes each computed field back through its
        /// setter to announce it.
        /// </summary>
        private decimal value = 0;
        public decimal Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
                this.NotifyOfPropertyChange(() => this.Value);
            }
        }
        private decimal weight = 0;
        public decimal Weight
        {
            get
            {
                return weight;
            }
            set
            {
                weight = value;
                this.NotifyOfPropertyChange(() => this.Weight);
            }
        }

        private decimal bonusValue = 0;
        public decimal BonusValue
        {
            get
            {
                return bonusValue;
            }
            set
            {
                bonusValue = value;
                this.NotifyOfPropertyChange(() => this.BonusValue);
            }
        }

        private decimal statutoryValue = 0;
        /// <summary>
        /// Unlike the neighbouring properties, this setter only notifies when the value actually
        /// changes.
        /// </summary>
        public decimal StatutoryValue
        {
            get
            {
                return statutoryValue;
            }
            set
            {
                if (value == statutoryValue)
                {
                    return;
                }

                statutoryValue = value;
                NotifyOfPropertyChange(() => StatutoryValue);
            }
        }

        /// <summary>
        /// After a recalculation this is value plus bonus plus statutory value; Display seeds it
        /// from the stored record.
        /// </summary>
        private decimal totalValue = 0;
        public decimal TotalValue
        {
            get
            {
                return totalValue;
            }
            set
            {
                totalValue = value;
                this.NotifyOfPropertyChange(() => this.TotalValue);
            }
        }

        /// <summary>
        /// Target minutes-based figure from the work-type calculation; zero means no target, which
        /// forces Variance to zero.
        /// </summary>
        private decimal calculated = 0;
        public decimal Calculated
        {
            get
            {
                return calculated;
            }
            set
            {
                calculated = value;
                this.NotifyOfPropertyChange(() => this.Calculated);
            }
        }

        private decimal variance = 0;
        public decimal Variance
        {
            get
            {
                return variance;
            }
            set
            {
                variance = value;
                this.NotifyOfPropertyChange(() => this.Variance);
            }
        }

        /// <summary>
        /// After a recalculation with a work type this holds the basic share returned by the
        /// calculation rather than the raw sum of minutes.
        /// </summary>
        private int basicTime = 0;
        public int BasicTime
        {
            get
            {
                return basicTime;
            }
            set
            {
                basicTime = value;
                this.NotifyOfPropertyChange(() => this.BasicTime);
            }
        }

        private int overtime = 0;
        public int Overtime
        {
            get
            {
                return overtime;
            }
            set
            {
                overtime = value;
                this.NotifyOfPropertyChange(() => this.Overtime);
            }
        }

        private int totalTime = 0;
        public int TotalTime
        {
            get
            {
                return totalTime;
            }
            set
            {
                totalTime = value;
                this.NotifyOfPropertyChange(() => this.TotalTime);
            }
        }
        /// <summary>
        /// Nullable so the field can be left empty; every calculation treats null as zero. Setting
        /// it needs Record to be loaded, because the recalculation writes Record.Variance.
        /// </summary>
        private decimal? topup = 0;
        public decimal? Topup
        {
            get
            {
                return topup;
            }
            set
            {
                topup = value;
                this.NotifyOfPropertyChange(() => this.Topup);
                RefreshVarianceAndActualPay();
            }
        }

        private decimal actualPay = 0;
        public decimal ActualPay
        {
            get
            {
                return actualPay;
            }
            set
            {
                actualPay = value;
                this.NotifyOfPropertyChange(() => this.ActualPay);
            }
        }

        /// <summary>
        /// Read from the farm configuration each time; the setter discards any value.
        /// </summary>
        public Shell.Data.WeightUnit WeightUnit
        {
            get
            {
                return FarmConfiguration.WeightUnit;
            }
            set
            {
            }
        }

        public string Currency
        {
            get
            {
                return FarmConfiguration.Currency.ToCurrencyString();
            }
            set
            {
            }
        }

        /// <summary>
        /// Removes a line from the list, remembers it for the Save callback, stops listening to it
        /// and recomputes the totals without it.
        /// </summary>
        public void DeleteDetail(PayRecordDetailData detail)
        {
            this.Details.Remove(detail);
            this.deletedDetail.Add(detail);
            detail.PropertyChanged -= DetailPropertyChanged;
            this.RefreshValues();
        }
        /// <summary>
        /// Any property change on any detail line reruns the full recalculation, even for fields
        /// that feed no total.
        /// </summary>
        private void DetailPropertyChanged(object detail, PropertyChangedEventArgs args)
        {
            //recompute all aggregate weights
            RefreshValues();
        }

        /// <summary>
        /// Rebuilds every aggregate from scratch: the fields are zeroed, the detail lines summed,
        /// and the minutes of all time entries summed into basicTime before the work-type split.
        /// </summary>
        private void RefreshValues()
        {
            totalValue = 0;
            this.value = 0;
            this.weight = 0;
            this.bonusValue = 0;
            this.statutoryValue = 0;

            basicTime = 0;
            overtime = 0;
            totalTime = 0;

            variance = 0;
            calculated = 0;

            foreach (var detailToAdd in this.Details)
            {
                this.value += detailToAdd.Value.GetValueOrDefault();
                this.weight += detailToAdd.Weight.GetValueOrDefault();
                this.bonusValue += detailToAdd.BonusValue.GetValueOrDefault();
                this.statutoryValue += detailToAdd.StatutoryValue.GetValueOrDefault();
            }

            foreach (var timeToAdd in this.Time)
            {
                basicTime += timeToAdd.Minutes;
            }

            if (this.WorkType != null)
            {
                // DoCalculations takes the raw minutes and returns overtime, basic minutes and
                // target as Item1, Item2 and Item3; without a work type the raw sum stays as basic
                // time with no overtime and a zero target.
                var computedTime = WeightExtensions.DoCalculations(this.WorkType, basicTime);

                this.overtime = computedTime.Item1.GetValueOrDefault(0);
                this.basicTime = computedTime.Item2.GetValueOrDefault(0);
                this.totalTime = this.overtime + this.basicTime;

                this.calculated = computedTime.Item3.GetValueOrDefault();
            }

            // Each field goes back through its setter to raise notifications; TotalValue is worked
            // out here, e.g. value 40, bonus 5 and statutory 3 give 48.
            this.Value = this.value;
            this.Weight = this.weight;
            this.BonusValue = this.bonusValue;
            this.TotalValue = value + bonusValue + statutoryValue;
            this.BasicTime = this.basicTime;
            this.Overtime = this.overtime;
            this.Calculated = this.calculated ;
            this.TotalTime = overtime + basicTime;

            // Must follow the assignments above because it reads TotalValue, Value, BonusValue and
            // Calculated.
            RefreshVarianceAndActualPay();

            // Totals are written onto Record as soon as they change, not only when DoSave runs.
            Record.Value = Convert.ToDecimal(this.value);
            Record.Weight = Convert.ToDecimal(this.weight);
            Record.BonusValue = Convert.ToDecimal(this.bonusValue);
            Record.StatutoryValue = Convert.ToDecimal(this.statutoryValue);
            Record.Target = Convert.ToDecimal(this.calculated);
            Record.Minutes = this.basicTime;
            Record.OvertimeMinutes = this.overtime;
            Record.TotalMinutes = this.TotalTime;
            Record.TotalValue = Convert.ToDecimal(this.TotalValue);
        }

        /// <summary>
        /// ActualPay is top-up plus TotalValue, e.g. 2 + 48 = 50. With value 40, bonus 5, top-up 2
        /// and target 45, Variance is 40 + 5 + 2 - 45 = 2; with a zero target it is 0.
        /// </summary>
        private void RefreshVarianceAndActualPay()
        {
            ActualPay = Topup.GetValueOrDefault(0) + TotalValue;

            Variance = this.Calculated > 0 ? Value + BonusValue + Topup.GetValueOrDefault(0) - Calculated : 0; //if there's no calc, the variance should be zero
            Record.Variance = Convert.ToDecimal(Variance);
        }

        /// <summary>
        /// Edits to a time entry also rerun the recalculation, since minutes drive basic time,
        /// overtime and the target.
        /// </summary>
        private void TimePropertyChanged(object detail, PropertyChangedEventArgs args)
        {
            //recompute all aggregate weights
            RefreshValues();
        }

        /// <summary>
        /// The NewDetail properties hold the entry fields for a line not yet added; AddDetail reads
        /// them and then clears them.
        /// </summary>
        private string newDetailDescription;
        public string NewDetailDescription
        {
            get
            {
                return newDetailDescription;
            }
            set
            {
                newDetailDescription = value;
                NotifyOfPropertyChange(() => NewDetailDescription);
            }
        }

        private decimal? newDetailWeight;
        public decimal? NewDetailWeight
        {
            get
            {
                return newDetailWeight;
            }
            set
            {
                newDetailWeight = value;
                NotifyOfPropertyChange(() => NewDetailWeight);
            }
        }

        private decimal? newDetailValue;
        public decimal? NewDetailValue
        {
            get
            {
                return newDetailValue;
            }
            set
            {
                newDetailValue = value;
                NotifyOfPropertyChange(() => NewDetailValue);
            }
        }
        private decimal? newDetailBonusValue;
        public decimal? NewDetailBonusValue
        {
            get
            {
                return newDetailBonusValue;
            }
            set
            {
                newDetailBonusValue = value;
                NotifyOfPropertyChange(() => NewDetailBonusValue);
            }
        }
        private decimal? newDetailStatutoryValue;
        public decimal? NewDetailStatutoryValue
        {
            get
            {
                return newDetailStatutoryValue;
            }
            set
            {
                // Only notifies on an actual change, unlike the other entry fields.
                if (value == newDetailStatutoryValue)
                {
                    return;
                }

                newDetailStatutoryValue = value;
                NotifyOfPropertyChange(() => NewDetailStatutoryValue);
            }
        }

        /// <summary>
        /// Builds a detail line from the entry fields. Convert.ToDecimal turns an empty (null)
        /// entry into 0, so the new line stores zeros rather than missing values.
        /// </summary>
        public void AddDetail()
        {
            var detail = new PayRecordDetailData();
            detail.Description = this.NewDetailDescription;
            detail.BonusValue = Convert.ToDecimal(this.NewDetailBonusValue);
            detail.Value = Convert.ToDecimal(this.NewDetailValue);
            detail.Weight = Convert.ToDecimal(this.NewDetailWeight);
            detail.StatutoryValue = Convert.ToDecimal(this.NewDetailStatutoryValue);

            // Added and subscribed before recalculating so the new line counts in the totals and
            // later edits to it are picked up.
            Details.Add(detail);
            detail.PropertyChanged += DetailPropertyChanged;
            RefreshValues();

            // Clearing the entry fields readies the form for the next line.
            this.NewDetailDescription = null;
            this.NewDetailBonusValue = null;
            this.NewDetailValue = null;
            this.NewDetailWeight = null;
            this.NewDetailStatutoryValue = null;
        }
    }
}
