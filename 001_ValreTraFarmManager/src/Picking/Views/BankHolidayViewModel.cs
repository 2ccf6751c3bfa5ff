/*
 * Drives the bank holiday pay screen. Show wraps each pay record in a BankHolidayPayEntity and
 * keeps only the pay periods that start before the current one. Setting NumberOfWeeks then picks a
 * starting period, and the SelectedFromPeriod setter asks the dispatcher for daily rates over that
 * span. Each returned rate updates an entity's Value, and that change recomputes TotalCost and
 * AverageCost. Add writes each non-zero value into its record as a new detail line, sends the
 * changed records in one update, and restores the records if the save fails. Show must run first,
 * since the setters and Add read the lists and current period it stores.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using INotifyPropertyChanged = System.ComponentModel.INotifyPropertyChanged;
using PropertyChangedEventHandler = System.ComponentModel.PropertyChangedEventHandler;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;
using System.ComponentModel;
using ComponentModel = Caliburn.Micro.Screen;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Views {
    public class BankHolidayViewModel : ViewModelBase, IBankHolidayView, IView {
        private readonly IRequestDispatcher dispatcher;
        /// <summary>
        /// Pay periods that start before the current period, oldest first. These are the candidates
        /// for the starting period.
        /// </summary>
        private List<PayPeriodData> periods;
        private List<PayRecordData> records;
        private List<BankHolidayPayEntity> entities;
        private Dictionary<Guid, BankHolidayPayEntity> entityLookup;
        private PayPeriodData currentPeriod;

        public BankHolidayViewModel(IRequestDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
            Label = "Bank Holiday";
        }

        public string Label { get; set; }

        /// <summary>
        /// Replaces any earlier state. Each entity's Value changes are routed to E_PropertyChanged
        /// so the totals follow the loaded rates.
        /// </summary>
        public void Show(List<PayPeriodData> payPeriods, PayPeriodData currentPeriod, List<PayRecordData> records)
        {
            this.currentPeriod = currentPeriod;
            this.records = records;
            entities = new List<BankHolidayPayEntity>();
            entityLookup = new Dictionary<Guid, BankHolidayPayEntity>();
            foreach (var r in records)
            {
                var ent = new BankHolidayPayEntity() { Record = r };
                ent.PropertyChanged += E_PropertyChanged;
                entities.Add(ent);
                entityLookup[r.PickerGuid] = ent;
            }

            periods = payPeriods.Where(ppd => ppd.StartDate < currentPeriod.StartDate).OrderBy(ppd => ppd.StartDate).ToList();
            // Thirteen weeks back is the starting span. The setter picks the matching starting
            // period, and that in turn starts the rate load.
            NumberOfWeeks = 13;

            shell.ShowInContentPanel(this, true);
        }

        public override void Close()
        {
            base.Close();
            // Detaches the handlers added in Show. entities is null if Show never ran, hence the
            // null-conditional call.
            entities?.ForEach(e => e.PropertyChanged -= E_PropertyChanged);
        }

        /// <summary>
        /// Recomputes over all entities on each Value change, so loading N pickers recomputes N
        /// times. Only positive values count: values 10, 20 and 0 give a total of 30 and an average
        /// of 15 over two pickers.
        /// </summary>
        private void E_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(BankHolidayPayEntity.Value)) return;

            decimal total = 0;
            int totalPickers = 0;
            foreach(var ent in entities)
            {
                if (ent.Value > 0)
                {
                    total += ent.Value;
                    totalPickers++;
                }
            }
            TotalCost = total;
            AverageCost = totalPickers > 0 ? total / totalPickers : 0;
        }

        private decimal totalCost;
        public decimal TotalCost {
            get { return totalCost; }
            set {
                if (value == totalCost)
                    return;

                totalCost = value;
                NotifyOfPropertyChange(() => TotalCost);
            }
        }

        private decimal averageCost;

        public decimal AverageCost
        {
            get { return averageCost; }
            set
            {
                if (value == averageCost)
                    return;

                averageCost = value;
                NotifyOfPropertyChange(() => AverageCost);
            }
        }


        private int numberOfWeeks;

        public int NumberOfWeeks
        {
            get { return numberOfWeeks; }
            set
            {
                if (value == numberOfWeeks)
                    return;

                numberOfWeeks = value;
                NotifyOfPropertyChange(() => NumberOfWeeks);

                // Example: if the current period starts on day 100 and the span is 13 weeks, from
                // is day 9, and the latest period starting on or before day 9 is chosen. If no
                // period does, the selection becomes null and no rates load.
                var from = currentPeriod.StartDate.AddDays(-(NumberOfWeeks * 7));

                SelectedFromPeriod = periods.Where(ppd => ppd.StartDate <= from).OrderByDescending(ppd => ppd.StartDate).FirstOrDefault();
            }
        }

        private void Load(DateTime from, DateTime to)
        {
            // Rates cover the span from the selected period's start up to the day before the
            // current period starts. When the response is null, the entities are left as they
            // were.
            dispatcher.Execute<CalculateDailyRateRequest, CalculateDailyRateResponse>(new CalculateDailyRateRequest(from, to),
                        (req, res, ex) => {
                            if (res != null)
                            {
                                foreach (var ent in entities)
                                {
                                    if (res.Rates.TryGetValue(ent.Record.PickerGuid, out var rate))
                                    {
                                        // Rounded to two decimal places with halves away from
                                        // zero, so 12.345 becomes 12.35. This rounded figure feeds
                                        // the totals and Add, while TotalValue is stored
                                        // unrounded.
                                        ent.Value = decimal.Round(rate.DailyRate, 2, MidpointRounding.AwayFromZero);
                                        ent.DaysWorked = rate.Days;
                                        ent.TotalValue = rate.TotalValue;
                                    }
                                    else
                                    {
                                        // Pickers missing from the response are zeroed, so the
                                        // totals leave them out and Add skips them.
                                        ent.Value = 0M;
                                        ent.DaysWorked = 0;
                                        ent.TotalValue = 0M;
                                    }
                                }
                                NotifyOfPropertyChange("Entities");
                            }
                        });
        }

        public List<PayPeriodData> Periods { get { return periods; } }
        private PayPeriodData selectedFromPeriod;
        public PayPeriodData SelectedFromPeriod
        {
            get { return selectedFromPeriod; }
            set
            {
                if (Equals(value, selectedFromPeriod))
                    return;

                selectedFromPeriod = value;
                NotifyOfPropertyChange(() => SelectedFromPeriod);

                if (selectedFromPeriod != null && currentPeriod != null)
                {
                    // The week count is recomputed from the actual gap so it matches the chosen
                    // period. A gap of 93 days casts to 93 and divides to 13 whole weeks. Setting
                    // NumberOfWeeks re-enters its setter, which returns at once when the count is
                    // unchanged.
                    var range = currentPeriod.StartDate - selectedFromPeriod.StartDate;
                    NumberOfWeeks = (int)range.TotalDays / 7;

                    Load(selectedFromPeriod.StartDate, currentPeriod.StartDate.AddDays(-1d));
                }
            }
        }

        public List<BankHolidayPayEntity> Records { get { return entities; } }

        private bool canAdd = true;
        public bool CanAdd
        {
            get { return canAdd; }
            set
            {
                if (value == canAdd)
                    return;

                canAdd = value;
                NotifyOfPropertyChange(() => CanAdd);
            }
        }

        /// <summary>
        /// The CanAdd guard stops a second click from doing anything while a save is pending.
        /// CanAdd is set back to true when the user cancels the prompt, when no entity has a value,
        /// or in the save callback.
        /// </summary>
        public void Add()
        {
            if (CanAdd is false)
                return;

            CanAdd = false;

            var result = MessageBox.Show("Add to payslips?", "Add", MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                var records = Records;
                MessageHud.Show("Saving", false);

                var list = new List<PayRecordData>();
                var undo = new List<Action>();
                foreach(var ent in records)
                {
                    // Negative values are added as well; only exact zeros are skipped.
                    if(ent.Value != 0M)
                    {
                        // add the pay record detail
                        var d = new PayRecordDetailData();
                        d.Description = Label ?? "Bank Holiday";
                        d.PayRecordGuid = ent.Record.Guid;
                        d.PayPeriodGuid = ent.Record.PayPeriodGuid;
                        d.StatutoryValue = ent.Value;
                        d.TotalValue = ent.Value;
                        var rec = ent.Record;
                        // The old figures are captured before the record changes, so the undo
                        // action can restore them exactly if the save fails.
                        var oldStatutory = rec.StatutoryValue;
                        var oldActualPay = rec.ActualPay;
                        var oldTotal = rec.TotalValue;
                        undo.Add(() =>
                        {
                            rec.Details.Remove(d);
                            rec.StatutoryValue = oldStatutory;
                            rec.ActualPay = oldActualPay;
                            rec.TotalValue = oldTotal;
                        });
                        ent.Record.Details.Add(d);

                        // update the record values
                        ent.Record.StatutoryValue = (ent.Record.StatutoryValue ?? 0M) + ent.Value;
                        // As with StatutoryValue above, a null figure counts as zero before the
                        // value is added.
                        ent.Record.ActualPay = (ent.Record.ActualPay ?? 0M) + ent.Value;
                        ent.Record.TotalValue = (ent.Record.TotalValue ?? 0M) + ent.Value;

                        list.Add(ent.Record);
                    }
                }

                if (list.Count > 0)
                {
                    // All changed records go in one request. On an exception or a missing
                    // response, every undo action runs and reverses the in-memory changes to the
                    // records.
                    this.dispatcher.Execute<UpdatePayRecordRequest, UpdatePayRecordResponse>(new UpdatePayRecordRequest(list, null, notify: true),
                            (req, res, ex) =>
                            {
                                if (ex != null || res is null)
                                {
                                    MessageHud.DismissWithError($"Failed to save items");
                                    undo.ForEach(u => u());
                                }
                                else
                                {
                                    MessageHud.DismissWithSuccess("Saved");
                                    Close();
                                }

                                CanAdd = true;
                            });
                    // Returning here leaves CanAdd false until the save callback runs.
                    return;
                }                
            }

            CanAdd = true;
        }

        public void Cancel()
        {
            // Closes without saving; Close also detaches the entity handlers.
            Close();
        }
    }
}
