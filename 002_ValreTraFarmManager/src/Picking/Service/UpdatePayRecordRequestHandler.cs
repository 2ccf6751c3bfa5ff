/*
 * Saves edited pay records and their details, queues the matching sync changes, refreshes each
 * record's picker fields and reference-period variance, and can announce the update. Deletions run
 * first. Each record is then updated, its details are inserted or updated, its picker is looked up
 * and its variance is fetched through GetVariance. Publishing happens last, on a background task.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Sync;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ValreTra.FarmManager.Picking.Service
{
    public class UpdatePayRecordRequestHandler : PayRequestHandlerBase<UpdatePayRecordRequest, UpdatePayRecordResponse>
    {
        private readonly IEventAggregator aggregator;

        public UpdatePayRecordRequestHandler(IDatabase database, IChangeTracker tracker, IEventAggregator aggregator)
            : base(database, tracker)
        {
            this.ReadOnly = false;
            this.aggregator = aggregator;
        }

        public override UpdatePayRecordResponse Handle(UpdatePayRecordRequest request)
        {
            // ToDelete may be null. Details with an empty Guid were never inserted, so they are
            // skipped with no database call and no change.
            if (request.ToDelete != null)
            {
                foreach (var detail in request.ToDelete)
                {
                    if (detail.Guid != Guid.Empty)
                    {
                        Database.Delete(detail);
                        var change = new Change();
                        change.ChangeType = ChangeType.Delete;
                        change.TableName = "PayRecordDetail";
                        change.Priority = ChangePriority.Normal;
                        change.Changes["PPD_GUID"] = detail.Guid;
                        changeTracker.Track(change);
                    }
                }

                // Clearing the caller's list means a second Handle with the same request deletes
                // nothing.
                request.ToDelete.Clear();
            }
 
            // Records must not be null, because this loop has no null check.
            foreach (var record in request.Records)
            {
                Database.Update(record);
                Track(record, ChangeType.Update);

                if (record.Details != null)
                {
                    foreach (var r in record.Details)
                    {
                        // An empty Guid marks a new detail. It gets a fresh key and is linked to
                        // this record and its pay period before the insert.
                        if (r.Guid == Guid.Empty)
                        {
                            r.Guid = Guid.NewGuid();
                            r.PayRecordGuid = record.Guid;
                            r.PayPeriodGuid = record.PayPeriodGuid;
                            Database.Insert(r);
                            Track(r, ChangeType.Insert);
                        }
                        else
                        {
                            Database.Update(r);
                            Track(r, ChangeType.Update);
                        }
                    }
                }
                // ActiveOnly is false, so inactive pickers are found too. The picker list is
                // requested again for every record.
                var picker = this.Execute<GetPickersRequest,GetPickersResponse>(new GetPickersRequest { ActiveOnly=false }).Pickers.FirstOrDefault(pkr => pkr.Guid == record.PickerGuid);

                // These fields are set after the database update. They change the in-memory
                // records handed to subscribers and back to the caller, not the row just written.
                if (picker != null)
                {
                    record.Sticker = picker.Sticker;
                    record.Forename = picker.Forename;
                    record.Surname = picker.Surname;
                    record.Reference = picker.Reference;
                    record.EmailAddress = picker.Email;
                    // Matches Y without regard to case: "y" gives true, while "N" or null gives
                    // false.
                    record.EmailPayslip = String.Equals("Y", picker.EmailPayslip, StringComparison.OrdinalIgnoreCase);
                }
                // Every updated record is marked as neither emailed nor printed, whether or not
                // its picker was found.
                record.Emailed = false;
                record.Printed = false;
                if (picker != null)
                    record.EmailPin = picker.EmailPin;

                record.PayPeriodTotal = this.GetVariance(record);
            }

            if (request.Notify)
            {
                // Handle returns without waiting for subscribers, and any exception they throw is
                // not seen here.
                Task.Factory.StartNew(() =>
                {
                    aggregator.Publish(new PayRecordUpdated(request.Records));
                });
            }

            return new UpdatePayRecordResponse();
        }

        /// <summary>
        /// Sends this picker, pay period and the record's own variance to the reference-period
        /// variance request, and returns the Variance it reports.
        /// </summary>
        private decimal GetVariance(PayRecordData payRecordData)
        {
            var vr = this.Execute<GetReferencePeriodVarianceRequest, GetReferencePeriodVarianceResponse>(new GetReferencePeriodVarianceRequest
            {
                Employee = payRecordData.PickerGuid,
                Period = payRecordData.PayPeriodGuid,
                Variance = payRecordData.Variance
            });
            return vr.Variance;
        }
    }
}
