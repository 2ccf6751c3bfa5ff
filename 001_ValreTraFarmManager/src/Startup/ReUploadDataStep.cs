/*
 * Rebuilds sync changes for farm records from the local database. Each private Record method
 * selects rows of one table group by a cutoff or matching date, appends one summary line (row
 * count, earliest and latest business date) to a text file, then turns every row into an Insert
 * Change keyed by column name and hands it to the change tracker. Parent rows are tracked before
 * their children: a stock transaction precedes its details and totals, a picker total precedes its
 * details, and a house cycle and house total precede the house total details. The methods share no
 * fields, so all state passes through the file path, database, date and tracker arguments, and
 * Perform itself only advances the procedure.
 */
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Sync;
using System;
using System.Collections.Generic;
using System.IO;

namespace ValreTra.FarmManager.Startup
{
    /// <summary>
    /// A procedure step whose helpers all take the same arguments: the log file to append to, the
    /// database to read, the date that selects rows, and the tracker that receives the changes.
    /// </summary>
    public class ReUploadDataStep : ProcedureStepBase
    {
        /// <summary>
        /// Calls procedure.Next() straight away, whatever the step direction, doing no work of its
        /// own first.
        /// </summary>
        public override void Perform(IProcedure procedure, StepDirection stepDirection)
        {
            procedure.Next();
        }

        /// <summary>
        /// Collects stock transactions created or updated after date and logs their summary. It
        /// then tracks each transaction followed by its detail and total rows, so the parent insert
        /// reaches the tracker before the inserts that point back to it through STD_STN_GUID and
        /// STT_STN_GUID.
        /// </summary>
        private void RecordDespatchRecords(string file, IDatabase db, DateTime date, IChangeTracker changeTracker)
        {
            // Both comparisons are strict, so a row stamped exactly at date is not picked up. The
            // IS NOT NULL guard lets rows with no update time be selected through their created
            // date alone.
            var stockTransactions = db.Query<StockTransactionData>("SELECT * FROM StockTransaction where STN_CREATED_DATE > ? OR (STN_UPDATED_DATE Is NOT NULL AND STN_UPDATED_DATE > ?)", date, date);

            // Seeded at opposite extremes so the first row sets both bounds; with no rows they
            // stay at DateTime.MaxValue and DateTime.MinValue and are logged that way.
            DateTime minDate = DateTime.MaxValue;
            DateTime maxDate = DateTime.MinValue;

            // The range uses each row's business Date, not the created or updated stamps the query
            // filtered on, so it can reach earlier than the cutoff.
            foreach (StockTransactionData transaction in stockTransactions)
            {
                if (transaction.Date > maxDate)
                {
                    maxDate = transaction.Date;
                }

                if (transaction.Date < minDate)
                {
                    minDate = transaction.Date;
                }
            }

            // File.AppendText creates the file when it is missing and otherwise writes at its end;
            // the using block flushes and closes it before tracking begins.
            using (StreamWriter sw = File.AppendText(file))
            {
                // The dates in this line use the current culture's default DateTime format.
                sw.WriteLine($"Despatch for {date}: count: {stockTransactions.Count} mindate: {minDate} maxdate: {maxDate}");
            }

            foreach (StockTransactionData transaction in stockTransactions)
            {
                var stockTransactionChange = new Change
                {
                    ChangeType = ChangeType.Insert,
                    TableName = "StockTransaction"
                };

                stockTransactionChange.Changes["STN_GUID"] = transaction.Guid;
                stockTransactionChange.Changes["STN_FRM_GUID"] = transaction.FarmGuid;
                stockTransactionChange.Changes["STN_CON_GUID"] = transaction.ContactGuid;
                stockTransactionChange.Changes["STN_REFERENCE"] = transaction.Reference;
                stockTransactionChange.Changes["STN_STATUS"] = transaction.Status;
                stockTransactionChange.Changes["STN_DIRECTION"] = transaction.Direction;
                stockTransactionChange.Changes["STN_CREATED_DATE"] = transaction.CreatedDate;
                // Only the calendar day is sent; the time of day held in Date is dropped.
                stockTransactionChange.Changes["STN_DATE"] = transaction.Date.Date;
                stockTransactionChange.Changes["STN_WEIGHT"] = transaction.Weight;
                stockTransactionChange.Changes["STN_VALUE"] = transaction.Value;
                stockTransactionChange.Changes["STN_CURRENCY"] = transaction.Currency;
                stockTransactionChange.Changes["STN_EXCHANGE_RATE"] = transaction.ExchangeRate;
                stockTransactionChange.Changes["STN_NOTES"] = transaction.Notes;

                changeTracker.Track(stockTransactionChange);

                // Details and totals are fetched per transaction, so n transactions cost n detail
                // queries plus n total queries.
                var transactionDetails = db.Query<StockTransactionDetailData>("SELECT * FROM StockTransactionDetail where STD_STN_GUID=?", transaction.Guid);
                foreach (StockTransactionDetailData detail in transactionDetails)
                {
                    RecordDespatchDetail(detail, changeTracker);
                }

                var transactionTotals = db.Query<StockTransactionTotalData>("SELECT * FROM StockTransactionTotal where STT_STN_GUID=?", transaction.Guid);
                foreach (StockTransactionTotalData total in transactionTotals)
                {
                    RecordDespatchTotal(total, changeTracker);
                }
            }
        }

        /// <summary>
        /// Maps one detail row to an Insert for StockTransactionDetail without querying anything;
        /// its caller tracks the parent transaction before it.
        /// </summary>
        private void RecordDespatchDetail(StockTransactionDetailData det, IChangeTracker changeTracker)
        {
            var change = new Change
            {
                ChangeType = ChangeType.Insert,
                TableName = "StockTransactionDetail"
            };

            change.Changes["STD_GUID"] = det.Guid;
            change.Changes["STD_STN_GUID"] = det.StockTransactionGuid;
            change.Changes["STD_PRD_GUID"] = det.ProductGuid;
            change.Changes["STD_PRA_GUID"] = det.ProductAuditGuid;
            // A null pallet is sent as an empty string rather than null.
            change.Changes["STD_PALLET"] = det.Pallet ?? "";
            change.Changes["STD_CRATE_QUANTITY"] = det.CrateQuantity;
            change.Changes["STD_CRATE_SIZE"] = det.CrateSize;
            change.Changes["STD_QUANTITY"] = det.Quantity;
            change.Changes["STD_UNIT_VALUE"] = det.UnitValue;
            change.Changes["STD_UNIT_WEIGHT"] = det.UnitWeight;
            change.Changes["STD_CODE"] = det.ProductCode;

            changeTracker.Track(change);
        }
        /// <summary>
        /// Maps one total row, including the three grade price and quantity pairs, the reject
        /// quantity and the total value, to an Insert for StockTransactionTotal.
        /// </summary>
        private void RecordDespatchTotal(StockTransactionTotalData det, IChangeTracker changeTracker)
        {
            var change = new Change
            {
                ChangeType = ChangeType.Insert,
                TableName = "StockTransactionTotal"
            };

            change.Changes["STT_GUID"] = det.Guid;
            change.Changes["STT_STN_GUID"] = det.StockTransactionGuid;
            change.Changes["STT_PRD_GUID"] = det.ProductGuid;
            change.Changes["STT_PRA_GUID"] = det.ProductAuditGuid;
            change.Changes["STT_CODE"] = det.ProductCode;
            change.Changes["STT_CRATE_QUANTITY"] = det.CrateQuantity;
            change.Changes["STT_CRATE_SIZE"] = det.CrateSize;
            change.Changes["STT_QUANTITY"] = det.Quantity;
            change.Changes["STT_UNIT_VALUE"] = det.UnitValue;
            change.Changes["STT_UNIT_WEIGHT"] = det.UnitWeight;
            change.Changes["STT_GRADE_1_PRICE"] = det.Grade1Price;
            change.Changes["STT_GRADE_1_QUANTITY"] = det.Grade1Quantity;
            change.Changes["STT_GRADE_2_PRICE"] = det.Grade2Price;
            change.Changes["STT_GRADE_2_QUANTITY"] = det.Grade2Quantity;
            change.Changes["STT_GRADE_3_PRICE"] = det.Grade3Price;
            change.Changes["STT_GRADE_3_QUANTITY"] = det.Grade3Quantity;
            change.Changes["STT_GRADE_REJECT_QUANTITY"] = det.GradeRejectQuantity;
            change.Changes["STT_GRADE_TOTAL_VALUE"] = det.GradeTotalValue;
            changeTracker.Track(change);
        }


        /// <summary>
        /// Tracks picking records whose update time is after date, without consulting creation
        /// time. A row with a null PRE_UPDATED_TIME fails the SQL comparison and is not selected.
        /// </summary>
        private void RecordPickingRecords(string file, IDatabase db, DateTime date, IChangeTracker changeTracker)
        {
            List<PickedQuantity> pickedQuantities;
            pickedQuantities = db.Query<PickedQuantity>("SELECT * FROM PickingRecord where PRE_UPDATED_TIME > ?", date);

            DateTime minDate = DateTime.MaxValue;
            DateTime maxDate = DateTime.MinValue;

            foreach (PickedQuantity transaction in pickedQuantities)
            {
                if (transaction.Date > maxDate)
                {
                    maxDate = transaction.Date;
                }

                if (transaction.Date < minDate)
                {
                    minDate = transaction.Date;
                }
            }

            using (StreamWriter sw = File.AppendText(file))
            {
                sw.WriteLine($"Picking Records for {date}: count: {pickedQuantities.Count} mindate: {minDate} maxdate: {maxDate}");
            }

            foreach (PickedQuantity pickedQuantity in pickedQuantities)
            {
                var change = new Change { TableName = "PickingRecord", ChangeType = ChangeType.Insert };
                change.Changes.Add("PRE_GUID", pickedQuantity.Guid);
                change.Changes.Add("PRE_HSE_GUID", pickedQuantity.HouseGuid);
                change.Changes.Add("PRE_FRM_GUID", pickedQuantity.FarmGuid);
                change.Changes.Add("PRE_DEV_GUID", pickedQuantity.DeviceGuid);
                change.Changes.Add("PRE_PKR_GUID", pickedQuantity.PickerGuid);
                // PRE_DATE keeps its time of day, unlike STN_DATE and TMS_DATE, which are cut to
                // the day.
                change.Changes.Add("PRE_DATE", pickedQuantity.Date);
                change.Changes.Add("PRE_PRD_GUID", pickedQuantity.ProductGuid);
                change.Changes.Add("PRE_QUANTITY", pickedQuantity.Quantity);
                change.Changes.Add("PRE_CREATED_TIME", pickedQuantity.CreatedTime);
                change.Changes.Add("PRE_UPDATED_TIME", pickedQuantity.UpdatedTime);
                change.Changes.Add("PRE_PRA_GUID", pickedQuantity.ProductAuditGuid);
                changeTracker.Track(change);
            }
        }

        /// <summary>
        /// Selects house totals created after date, or updated after it when an update time exists,
        /// using the same strict comparisons as the despatch query. It then tracks one Insert per
        /// row, with no child rows.
        /// </summary>
        private void RecordPickingHouseTotal(string file, IDatabase db, DateTime date, IChangeTracker changeTracker)
        {

            List<PickingHouseTotalData> pickedHouseTotals;
            pickedHouseTotals = db.Query<PickingHouseTotalData>("SELECT * FROM PickingHouseTotal where PHT_CREATED_TIME > ? OR (PHT_UPDATED_TIME is not null AND PHT_UPDATED_TIME > ?)  ", date, date);

            DateTime minDate = DateTime.MaxValue;
            DateTime maxDate = DateTime.MinValue;

            foreach (PickingHouseTotalData transaction in pickedHouseTotals)
            {
                if (transaction.Date > maxDate)
                {
                    maxDate = transaction.Date;
                }

                if (transaction.Date < minDate)
                {
                    minDate = transaction.Date;
                }
            }

            using (StreamWriter sw = File.AppendText(file))
            {
                sw.WriteLine($"PickingHouseTotals for {date}: count: {pickedHouseTotals.Count} mindate: {minDate} maxdate: {maxDate}");
            }

            foreach (PickingHouseTotalData pickedHouseTotal in pickedHouseTotals)
            {
                var change = new Change();
                change.TableName = "PickingHouseTotal";
                change.ChangeType = ChangeType.Insert;
                change.Changes["PHT_GUID"] = pickedHouseTotal.Guid;
                change.Changes["PHT_FRM_GUID"] = pickedHouseTotal.FarmGuid;
                change.Changes["PHT_DEV_GUID"] = pickedHouseTotal.DeviceGuid;
                change.Changes["PHT_HSE_GUID"] = pickedHouseTotal.HouseGuid;
                change.Changes["PHT_DATE"] = pickedHouseTotal.Date;
                change.Changes["PHT_CREATED_TIME"] = pickedHouseTotal.CreatedTime;
                change.Changes["PHT_UPDATED_TIME"] = pickedHouseTotal.UpdatedTime;
                change.Changes["PHT_PRD_GUID"] = pickedHouseTotal.ProductGuid;
                change.Changes["PHT_PRA_GUID"] = pickedHouseTotal.ProductAuditGuid;
                change.Changes["PHT_QUANTITY"] = pickedHouseTotal.Quantity;
                changeTracker.Track(change);
            }
        }

        /// <summary>
        /// Selects time entries by exact day. date.Date sets the parameter to midnight, so only
        /// rows whose tms_date is stored as that midnight value match.
        /// </summary>
        private void RecordTimeEntries(string file, IDatabase db, DateTime date, IChangeTracker changeTracker)
        {

            List<TimeData> times;
            times = db.Query<TimeData>("SELECT * FROM [Time] where tms_date=?", date.Date);

            DateTime minDate = DateTime.MaxValue;
            DateTime maxDate = DateTime.MinValue;

            foreach (TimeData transaction in times)
            {
                if (transaction.Date > maxDate)
                {
                    maxDate = transaction.Date;
                }

                if (transaction.Date < minDate)
                {
                    minDate = transaction.Date;
                }
            }

            using (StreamWriter sw = File.AppendText(file))
            {
                sw.WriteLine($"Times for {date}: count: {times.Count} mindate: {minDate} maxdate: {maxDate}");
            }

            foreach (TimeData time in times)
            {
                var change = new Change();
                change.TableName = "Time";
                change.ChangeType = ChangeType.Insert;
                change.Changes.Add("TMS_GUID", time.Guid);
                change.Changes.Add("TMS_DEV_GUID", time.DeviceGuid);
                change.Changes.Add("TMS_FRM_GUID", time.FarmGuid);
                change.Changes.Add("TMS_PKR_GUID", time.PickerGuid);
                change.Changes.Add("TMS_DATE", time.Date.Date);
                // Start and end are sent as short time strings in the current culture, so a start
                // of half past seven may read "07:30" or "7:30 AM"; a missing time becomes an
                // empty string, not null.
                change.Changes.Add("TMS_STARTTIME", time.StartTime.HasValue ? time.StartTime.Value.ToShortTimeString() : string.Empty);
                change.Changes.Add("TMS_ENDTIME", time.EndTime.HasValue ? time.EndTime.Value.ToShortTimeString() : string.Empty);
                change.Changes.Add("TMS_BREAKS", time.Breaks);
                change.Changes.Add("TMS_TOTAL", time.Total);
                change.Changes.Add("TMS_HSE_GUID", time.HouseGuid);
                // When there is no work type, TMS_WKT_GUID is left out of the change entirely
                // rather than sent as null.
                if (time.WorkTypeGuid.HasValue)
                {
                    change.Changes.Add("TMS_WKT_GUID", time.WorkTypeGuid.Value);
                }

                changeTracker.Track(change);
            }
        }

        /// <summary>
        /// Selects picker totals for the day of date (time dropped) and logs them. It then hands
        /// each row to TrackPickerTotal, which also tracks that row's details.
        /// </summary>
        private void RecordPickerTotals(string file, IDatabase db, DateTime date, IChangeTracker changeTracker)
        {

            List<PickingTotalData> pickedHouseTotals;
            pickedHouseTotals = db.Query<PickingTotalData>("SELECT * FROM PickingTotal where ptl_date=?", date.Date);

            DateTime minDate = DateTime.MaxValue;
            DateTime maxDate = DateTime.MinValue;

            foreach (PickingTotalData transaction in pickedHouseTotals)
            {
                if (transaction.Date > maxDate)
                {
                    maxDate = transaction.Date;
                }

                if (transaction.Date < minDate)
                {
                    minDate = transaction.Date;
                }
            }

            using (StreamWriter sw = File.AppendText(file))
            {
                sw.WriteLine($"Picker Totals for {date}: count: {pickedHouseTotals.Count} mindate: {minDate} maxdate: {maxDate}");
            }

            foreach (PickingTotalData pickerTotal in pickedHouseTotals)
            {
                TrackPickerTotal(db, changeTracker, pickerTotal);
            }
        }


        /// <summary>
        /// Tracks one picker total, then queries and tracks its PickingTotalDetail rows, keeping
        /// parent-before-child order.
        /// </summary>
        private void TrackPickerTotal(IDatabase db, IChangeTracker changeTracker, PickingTotalData pickerTotal)
        {
            var change = new Change();
            change.TableName = "PickingTotal";
            change.ChangeType = ChangeType.Insert;
            change.Changes["PTL_GUID"] = pickerTotal.Guid;
            change.Changes["PTL_FRM_GUID"] = pickerTotal.FarmGuid;
            change.Changes["PTL_PKR_GUID"] = pickerTotal.PickerGuid;
            change.Changes["PTL_DATE"] = pickerTotal.Date;
            change.Changes["PTL_TIME_MINUTES"] = pickerTotal.TimeInMinutes;
            // A missing weight, value or bonus is sent as zero through GetValueOrDefault, so an
            // absent value and a real zero arrive the same.
            change.Changes["PTL_WEIGHT"] = pickerTotal.Weight.GetValueOrDefault();
            change.Changes["PTL_VALUE"] = pickerTotal.Value.GetValueOrDefault();
            change.Changes["PTL_BONUS_VALUE"] = pickerTotal.BonusValue.GetValueOrDefault();
            changeTracker.Track(change);

            var pickingTotalDetails = db.Query<PickingTotalDetailData>("SELECT * FROM PickingTotalDetail where PTD_PTL_GUID=? ", pickerTotal.Guid);
            foreach (PickingTotalDetailData detail in pickingTotalDetails)
            {
                TrackPickingTotalDetail(changeTracker, detail);
            }
        }

        /// <summary>
        /// Maps one detail row; PTD_PTL_GUID ties it to the total tracked just before it.
        /// </summary>
        private void TrackPickingTotalDetail(IChangeTracker changeTracker, PickingTotalDetailData detail)
        {
            var change = new Change();
            change.TableName = "PickingTotalDetail";
            change.ChangeType = ChangeType.Insert;
            change.Changes["PTD_GUID"] = detail.Guid;
            change.Changes["PTD_PTL_GUID"] = detail.PickingTotalGuid;
            change.Changes["PTD_PRD_GUID"] = detail.ProductGuid;
            change.Changes["PTD_PRA_GUID"] = detail.ProductAuditGuid;
            change.Changes["PTD_QUANTITY"] = detail.Quantity;
            changeTracker.Track(change);
        }

        /// <summary>
        /// Selects house totals for date and logs them. Then, for each total, it tracks the house
        /// cycle, followed by the total together with its details.
        /// </summary>
        private static void RecordHouseTotals(string file, IDatabase db, DateTime date, IChangeTracker changeTracker)
        {

            // date is passed as given, not cut with .Date, so the equality includes its time of
            // day; a date carrying 14:30 matches only htl_date values at that exact moment.
            var houseTotals = db.Query<HouseTotalData>("SELECT * FROM HouseTotal where htl_date=?", date);

            DateTime minDate = DateTime.MaxValue;
            DateTime maxDate = DateTime.MinValue;

            foreach (HouseTotalData transaction in houseTotals)
            {
                if (transaction.Date > maxDate)
                {
                    maxDate = transaction.Date;
                }

                if (transaction.Date < minDate)
                {
                    minDate = transaction.Date;
                }
            }

            using (StreamWriter sw = File.AppendText(file))
            {
                sw.WriteLine($"HouseTotals for {date}: count: {houseTotals.Count} mindate: {minDate} maxdate: {maxDate}");
            }

            foreach (HouseTotalData houseTotal in houseTotals)
            {
                // The cycle goes first, so the HTL_HCY_GUID in the total refers to a cycle already
                // tracked. Totals that share a cycle each re-read it and each track another Insert
                // for it.
                TrackHouseCycle(db, changeTracker, houseTotal);
                TrackHouseTotal(db, changeTracker, houseTotal);
            }
        }

        private static void TrackHouseCycle(IDatabase db, IChangeTracker changeTracker, HouseTotalData houseTotal)
        {
            // When the cycle id has no row, Get's result is null and no cycle insert is made; the
            // house total is still tracked afterwards by the caller.
            var houseCycle = db.Get<HouseCycleData>(houseTotal.HouseCycleGuid);
            if (houseCycle != null)
            {
                var change = new Change();
                change.TableName = "HouseCycle";
                change.ChangeType = ChangeType.Insert;
                change.Changes.Add("HCY_GUID", houseCycle.Guid);
                change.Changes.Add("HCY_FRM_GUID", houseCycle.FarmGuid);
                change.Changes.Add("HCY_HSE_GUID", houseCycle.HouseGuid);
                change.Changes.Add("HCY_SEQUENCE", houseCycle.Sequence);
                change.Changes.Add("HCY_SEQUENCE_YEAR", houseCycle.SequenceYear);
                // FillDate must hold a value here, because .Value on an empty nullable throws
                // InvalidOperationException out of the whole RecordHouseTotals loop.
                change.Changes.Add("HCY_FILL_DATE", houseCycle.FillDate.Value.Date);
                change.Changes.Add("HCY_AREA", houseCycle.Area);
                // Optional columns from here on are added only when present. A null or a blank
                // string (IsNullOrWhiteSpace) leaves the column out of the change instead of
                // sending null or whitespace.
                if (houseCycle.CompostWeight.HasValue)
                {
                    change.Changes.Add("HCY_COMPOST_WEIGHT", houseCycle.CompostWeight.Value);
                }
                if (houseCycle.CompostSupplier.HasValue)
                {
                    change.Changes.Add("HCY_COMPOST_SUP_GUID", houseCycle.CompostSupplier.Value);
                }
                if (houseCycle.CompostHasSupplement.HasValue)
                {
                    change.Changes.Add("HCY_COMPOST_SUPPLEMENT", houseCycle.CompostHasSupplement.Value);
                }
                if (!string.IsNullOrWhiteSpace(houseCycle.Spawn))
                {
                    change.Changes.Add("HCY_SPAWN", houseCycle.Spawn);
                }

                if (!string.IsNullOrWhiteSpace(houseCycle.Notes))
                {
                    change.Changes.Add("HCY_NOTES", houseCycle.Notes);
                }

                if (houseCycle.CasingSupplier.HasValue)
                {
                    change.Changes.Add("HCY_CASING_SUP_GUID", houseCycle.CasingSupplier.Value);
                }

                if (houseCycle.Moisture.HasValue)
                {
                    // Moisture is added as the nullable itself rather than .Value; inside the
                    // HasValue check, boxing gives the same underlying value.
                    change.Changes.Add("HCY_MOISTURE", houseCycle.Moisture);
                }

                if (!string.IsNullOrWhiteSpace(houseCycle.Type))
                {
                    change.Changes.Add("HCY_TYPE", houseCycle.Type);
                }

                // IsDeleted is sent in every case, so a deleted cycle is still tracked as an
                // Insert carrying the flag.
                change.Changes.Add("HCY_IS_DELETED", houseCycle.IsDeleted);
                changeTracker.Track(change);
            }
        }

        /// <summary>
        /// Tracks the house total, then queries and tracks its HouseTotalDetail rows, keeping
        /// parent-before-child order.
        /// </summary>
        private static void TrackHouseTotal(IDatabase db, IChangeTracker changeTracker, HouseTotalData houseTotal)
        {
            var change = new Change();
            change.TableName = "HouseTotal";
            change.ChangeType = ChangeType.Insert;
            change.Changes["HTL_GUID"] = houseTotal.Guid;
            change.Changes["HTL_FRM_GUID"] = houseTotal.FarmGuid;
            change.Changes["HTL_HSE_GUID"] = houseTotal.HouseGuid;
            change.Changes["HTL_HCY_GUID"] = houseTotal.HouseCycleGuid;
            change.Changes["HTL_DATE"] = houseTotal.Date;
            change.Changes["HTL_FLUSH"] = houseTotal.Flush;
            change.Changes["HTL_WEIGHT"] = houseTotal.Weight;
            changeTracker.Track(change);

            var houseTotalDetails = db.Query<HouseTotalDetailData>("SELECT * FROM HouseTotalDetail where HTD_HTL_GUID=? ", houseTotal.Guid);
            foreach (HouseTotalDetailData detail in houseTotalDetails)
            {
                TrackHouseTotalDetail(changeTracker, detail);
            }
        }

        /// <summary>
        /// Maps one detail row; HTD_HTL_GUID points at the house total tracked just before it.
        /// </summary>
        private static void TrackHouseTotalDetail(IChangeTracker changeTracker, HouseTotalDetailData detail)
        {
            var change = new Change();
            change.TableName = "HouseTotalDetail";
            change.ChangeType = ChangeType.Insert;
            change.Changes["HTD_GUID"] = detail.Guid;
            change.Changes["HTD_HTL_GUID"] = detail.HouseTotalGuid;
            change.Changes["HTD_PRD_GUID"] = detail.ProductGuid;
            change.Changes["HTD_PRA_GUID"] = detail.ProductAuditGuid;
            change.Changes["HTD_QUANTITY"] = detail.Quantity;
            changeTracker.Track(change);
        }

    }
}
