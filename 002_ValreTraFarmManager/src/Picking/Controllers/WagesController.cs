/*
 * Runs the wages screen. Start shows the view, fetches display settings with fallback defaults,
 * and loads pay periods and payslip print options. Choosing a pay period or a date range replaces
 * the shared records list with the returned records and appends a computed total row. Pay record
 * update and delete events patch that list in place and rebuild the total. View events and
 * aggregator subscriptions are attached in AfterViewCreate and detached in BeforeViewDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.UI;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Views;
using ValreTra.FarmManager.Infrastructure;
using System.Threading;
using System.Threading.Tasks;
using ValreTra.FarmManager.Configuration.Service;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.Infrastructure.Events;

namespace ValreTra.FarmManager.Picking.Controllers
{
    public class WagesController : Controller<IWagesView>
    {
        #region fields
        private readonly IRequestDispatcher requestDispatcher;
        private readonly IEventAggregator aggregator;
        /// <summary>
        /// Holds the last total row built by BuildTotal, so the row can be removed from records
        /// before a new total is appended.
        /// </summary>
        private PayRecordData total;
        /// <summary>
        /// Holds the records currently shown. When a total has been appended, it is the last item.
        /// </summary>
        private readonly List<PayRecordData> records = new List<PayRecordData>();
        #endregion

        #region constructors
        public WagesController(IRequestDispatcher requestDispatcher, IEventAggregator aggregator)
        {
            this.requestDispatcher = requestDispatcher;
            this.aggregator = aggregator;
        }
        #endregion

        #region public methods
        public void Start()
        {
            View.Display();
            requestDispatcher.Execute<GetSettingRequest, GetSettingResponse>(new GetSettingRequest("Wages.ShowTime"), (req, res, ex) =>
            {
                // A failed request or a blank value falls back to "Y".
                var result = ex == null ? res.Value : null;
                if (string.IsNullOrWhiteSpace(result))
                    result = "Y";

                // The callback can run after the view has been destroyed, so the view is touched
                // only while it is still assigned.
                if (IsViewAssigned)
                    View.SetAllowShowTime(result);
            });
            requestDispatcher.Execute<GetSettingRequest, GetSettingResponse>(new GetSettingRequest("Wages.PayPeriodLength"), (req, res, ex) =>
            {
                var result = ex == null ? res.Value : null;
                // A failed request or a blank value falls back to a length of "7".
                if (string.IsNullOrWhiteSpace(result))
                    result = "7";

                if (IsViewAssigned)
                    View.SetPayPeriodDuration(result);
            });
            requestDispatcher.Execute<GetConfigurationSettingsRequest, GetConfigurationSettingsResponse>(new GetConfigurationSettingsRequest(), (r, res, ex) =>
            {
                if (IsViewAssigned)
                {
                    if (res?.Setting != null)
                        View.SetConfigurationSettings(res.Setting);
                }
            });
            LoadPayPeriods();
        }

        private void LoadPayPeriods()
        {
            requestDispatcher.Execute<LoadPayPeriodsRequest, LoadPayPeriodsResponse>(new LoadPayPeriodsRequest(), (req, res, ex) =>
            {
                if (IsViewAssigned)
                {
                    // A null response shows an empty period list instead of leaving the view
                    // without data.
                    var payPeriods = res?.PayPeriods ?? new List<PayPeriodData>();
                    View.Show(payPeriods);
                }
            });
            requestDispatcher.Execute<GetPayslipPrintOptionsRequest, GetPayslipPrintOptionsResponse>(new GetPayslipPrintOptionsRequest(), (req, res, ex) =>
            {
                if (IsViewAssigned && res != null)
                    View.SetOptions(res.Options);
            });
        }

        protected override void AfterViewCreate()
        {
            // The handlers are asked to run on the UI thread. RecordUpdated and RecordDeleted then
            // schedule their list work on that thread's synchronization context.
            aggregator.Subscribe<PayRecordUpdated>(RecordUpdated, ThreadOption.UIThread);
            aggregator.Subscribe<PayRecordDeleted>(RecordDeleted, ThreadOption.UIThread);
            base.AfterViewCreate();
            View.LoadDateRange += HandleLoadDateRange;
            View.LoadPayPeriod += HandleLoadPayPeriod;
            View.PayPeriodCreated += HandlePayPeriodCreated;
        }

        private void RecordDeleted(PayRecordDeleted deleted)
        {
            // The list work and showing the result both run through the synchronization context
            // captured here.
            Task.Factory.StartNew(() =>
            {
                var old = records.FirstOrDefault(r => r.Guid == deleted.Guid);
                if (old != null)
                    records.Remove(old);

                // The old total is removed before rebuilding so BuildTotal does not add it into
                // the new sums. If the last record was just deleted, a total row of zeros is still
                // appended.
                records.Remove(total);
                records.Add(BuildTotal());
                return records;
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext())
            .ContinueWith((r) =>
            {
                View.Show(r.Result);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();
            View.LoadDateRange -= HandleLoadDateRange;
            View.LoadPayPeriod -= HandleLoadPayPeriod;
            View.PayPeriodCreated -= HandlePayPeriodCreated;
            // Detaching here mirrors AfterViewCreate, so a destroyed controller stops receiving
            // pay record events.
            aggregator.Unsubscribe<PayRecordUpdated>(RecordUpdated);
            aggregator.Unsubscribe<PayRecordDeleted>(RecordDeleted);
        }

        private void HandlePayPeriodCreated(PayPeriodData payPeriod)
        {
            View.Show(payPeriod);
        }

        /// <summary>
        /// Replaces the whole list with the selected period's records. A total row is added only
        /// when at least one record came back, so an empty period shows an empty list. A null
        /// response leaves the list unchanged.
        /// </summary>
        private void HandleLoadPayPeriod(PayPeriodData obj)
        {
            requestDispatcher.Execute<LoadPayPeriodRequest, LoadPayPeriodResponse>(new LoadPayPeriodRequest(obj), (req, res, ex) =>
            {
                if (IsViewAssigned && res != null)
                {
                    records.Clear();
                    records.AddRange(res.Records);
                    if (records.Count > 0)
                        records.Add(BuildTotal());

                    View.Show(records);
                }
            });
        }

        /// <summary>
        /// Generates records for the chosen date range and replaces the list the same way as
        /// loading a pay period.
        /// </summary>
        private void HandleLoadDateRange(DateTime fromDate, DateTime toDate)
        {
            var request = new GeneratePayRecordsRequest(fromDate, toDate);
            requestDispatcher.Execute<GeneratePayRecordsRequest, GeneratePayRecordsResponse>(request, (req, res, ex) =>
            {
                if (IsViewAssigned && res != null)
                {
                    records.Clear();
                    records.AddRange(res.Records);
                    if (records.Count > 0)
                        records.Add(BuildTotal());

                    View.Show(records);
                }
            });
        }

        /// <summary>
        /// Creates a new row labelled Total and stores it in the total field. Each nullable field
        /// is summed over records, with null counting as 0. The three per-hour fields are then
        /// divided by the record count. For example, two records with ValuePerHour 10 and 20 and
        /// TotalValue 5 and 7 give ValuePerHour 15 and TotalValue 12. Callers remove or leave out
        /// the previous total first, so it is not counted.
        /// </summary>
        private PayRecordData BuildTotal()
        {
            total = new PayRecordData();
            total.Forename = "Total";
            foreach (var record in records)
            {
                total.ActualPay = total.ActualPay.GetValueOrDefault(0) + record.ActualPay.GetValueOrDefault(0);
                total.BonusValue = total.BonusValue.GetValueOrDefault(0) + record.BonusValue.GetValueOrDefault(0);
                total.BonusWeight = total.BonusWeight.GetValueOrDefault(0) + record.BonusWeight.GetValueOrDefault(0);
                total.Minutes = total.Minutes.GetValueOrDefault(0) + record.Minutes.GetValueOrDefault(0);
                total.OvertimeMinutes = total.OvertimeMinutes.GetValueOrDefault(0) + record.OvertimeMinutes.GetValueOrDefault(0);
                total.Target = total.Target.GetValueOrDefault(0) + record.Target.GetValueOrDefault(0);
                total.TopUp = total.TopUp.GetValueOrDefault(0) + record.TopUp.GetValueOrDefault(0);
                total.TotalMinutes = total.TotalMinutes.GetValueOrDefault(0) + record.TotalMinutes.GetValueOrDefault(0);
                total.TotalValue = total.TotalValue.GetValueOrDefault(0) + record.TotalValue.GetValueOrDefault(0);
                total.TotalWeight = total.TotalWeight.GetValueOrDefault(0) + record.TotalWeight.GetValueOrDefault(0);
                total.Value = total.Value.GetValueOrDefault(0) + record.Value.GetValueOrDefault(0);
                total.ValuePerHour = total.ValuePerHour.GetValueOrDefault(0) + record.ValuePerHour.GetValueOrDefault(0);
                total.Variance = total.Variance.GetValueOrDefault(0) + record.Variance.GetValueOrDefault(0);
                total.VariancePerHour = total.VariancePerHour.GetValueOrDefault(0) + record.VariancePerHour.GetValueOrDefault(0);
                total.Weight = total.Weight.GetValueOrDefault(0) + record.Weight.GetValueOrDefault(0);
                total.WeightPerHour = total.WeightPerHour.GetValueOrDefault(0) + record.WeightPerHour.GetValueOrDefault(0);
            }
            var count = records.Count;
            // Averaging is skipped for an empty list, which leaves the per-hour totals at 0.
            if (count != 0)
            {
                total.ValuePerHour = total.ValuePerHour.GetValueOrDefault(0) / count;
                total.VariancePerHour = total.VariancePerHour.GetValueOrDefault(0) / count;
                total.WeightPerHour = total.WeightPerHour.GetValueOrDefault(0) / count;
            }
            return total;
        }

        /// <summary>
        /// Puts each updated record in place of the record with the same Guid and ignores updates
        /// for records not in the list. It then rebuilds the total row as the last item.
        /// </summary>
        private void RecordUpdated(PayRecordUpdated updated)
        {
            Task.Factory.StartNew(() =>
            {
                foreach (var record in updated.Records)
                {
                    var old = records.FirstOrDefault(r => r.Guid == record.Guid);
                    if (old != null)
                    {
                        // The index is read before removal, so the replacement keeps the old
                        // record's position.
                        int index = records.IndexOf(old);
                        records.Remove(old);
                        records.Insert(index, record);
                    }
                }
                records.Remove(total);
                records.Add(BuildTotal());
                return records;
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext())
            .ContinueWith((r) =>
            {
                View.Show(r.Result);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
        #endregion
    }
    class WagesEmailController
    {
    }
}
