/*
 * Request handlers that write house, house-cycle flush, flush area and flush date rows to the
 * local database and record each write as a Sync change. Every handler turns off ReadOnly in its
 * constructor and follows the same order: query the existing row, update it or insert a new one,
 * then build a Change naming the table, the change type and the columns, and pass it to
 * IChangeTracker.Track. Insert changes list every column the handler set, while update changes
 * carry only the key and the edited columns. The request classes declared here mark themselves for
 * upward sync, and the response classes carry no data.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Houses.Data;

namespace ValreTra.FarmManager.Houses.Service
{
    /// <summary>
    /// Upserts the area for one picker in one flush of a house cycle.
    /// </summary>
    public class UpdateFlushAreaRequestHandler:DatabaseRequestHandler<UpdateFlushAreaRequest, UpdateFlushAreaResponse>
    {
        private readonly IChangeTracker tracker;

        public UpdateFlushAreaRequestHandler(IDatabase database, IChangeTracker tracker): base(database)
        {
            ReadOnly=false;
            this.tracker=tracker;
        }
        
        public override UpdateFlushAreaResponse Handle(UpdateFlushAreaRequest request)
        {
            // Only rows with no HFA_DATE match, and a new row leaves its date unset, so this
            // handler reads and writes the undated area for the cycle, flush and picker.
            // FirstOrDefault takes the first row if several match.
            var data=Database.Query<HouseCycleFlushAreaData>("SELECT * FROM HouseCycleFlushArea WHERE HFA_HCY_GUID=? AND HFA_FLUSH=? AND HFA_PKR_GUID=? AND HFA_DATE IS NULL", request.HouseCycleGuid, request.Flush, request.PickerGuid).FirstOrDefault();

            if ( data==null ) {
                data=new HouseCycleFlushAreaData();
                data.Guid=Guid.NewGuid();
                data.HouseGuid=request.HouseGuid;
                data.HouseCycleGuid=request.HouseCycleGuid;
                data.PickerGuid=request.PickerGuid;
                data.Flush=request.Flush;
                data.Area=request.Area;

                Database.Insert(data);

                // The insert change lists all six columns set above, keyed by their table column
                // names.
                var change=new Sync.Change {
                    TableName="HouseCycleFlushArea",
                    ChangeType=ChangeType.Insert,
                    Priority=ChangePriority.Normal,
                };

                change.Changes["HFA_GUID"]=data.Guid;
                change.Changes["HFA_HCY_GUID"]=data.HouseCycleGuid;
                change.Changes["HFA_PKR_GUID"]=data.PickerGuid;
                change.Changes["HFA_HSE_GUID"]=data.HouseGuid;
                change.Changes["HFA_FLUSH"]=data.Flush;
                change.Changes["HFA_AREA"]=data.Area;

                tracker.Track(change);
            } else {
                // An existing row changes only in its area, so the update change carries just the
                // key and HFA_AREA.
                data.Area=request.Area;
                Database.Update(data);

                var change=new Sync.Change {
                    TableName="HouseCycleFlushArea",
                    ChangeType=ChangeType.Update,
                    Priority=ChangePriority.Normal,
                };

                change.Changes["HFA_GUID"]=data.Guid;
                change.Changes["HFA_AREA"]=data.Area;

                tracker.Track(change);
            }

            return new UpdateFlushAreaResponse();
        }
    }

    /// <summary>
    /// Assigns flush numbers to a cycle's daily HouseTotal rows from a list of flush start dates,
    /// inserting rows where none exist on or after a start date.
    /// </summary>
    public class UpdateFlushDateRequestHandler:DatabaseRequestHandler<UpdateFlushDateRequest, UpdateFlushDateResponse>
    {
        private readonly IChangeTracker tracker;

        public UpdateFlushDateRequestHandler(IDatabase database, IChangeTracker tracker):base(database)
        {
            ReadOnly=false;
            this.tracker=tracker;
        }

        public override UpdateFlushDateResponse Handle(UpdateFlushDateRequest request)
        {
            // All of the cycle's rows are read once, ordered by date, and every pass below filters
            // this same list.
            var cycleTotals=Database.Query<HouseTotalData>("SELECT * FROM HouseTotal where HTL_HCY_GUID=? order by HTL_DATE", request.HouseCycleGuid);

            // Lowest flush first: each pass sets every row on or after its date, so a higher flush
            // processed afterwards takes the rows from its own later date onward. With flush 1
            // starting on the 1st and flush 2 on the 10th, rows from the 10th end up as flush 2.
            foreach ( var flushDate in request.FlushDates.OrderBy(f => f.Item1) ) {

                var date=flushDate.Item2;
                var flush=flushDate.Item1;

                var totals=cycleTotals.Where(htl => htl.Date>=date).ToList();

                // If no row exists on or after the start date, the flush begins beyond the
                // recorded days, so rows are created up to that date instead.
                if ( totals.Count==0 ) {
                    InsertDates(request, cycleTotals, date, flush);
                } else {
                    foreach ( var htlData in totals ) {

                        // Rows that already hold this flush are skipped, so they produce no
                        // database update and no sync change.
                        if ( htlData.Flush!=flush )
                            UpdateFlush(htlData, flush);
                    }
                }
            }

            return new UpdateFlushDateResponse();
        }

        /// <summary>
        /// Fills the gap from the day after the latest row before the start date through the start
        /// date itself; with no earlier rows, only the start date is inserted. For example, if the
        /// latest row is on the 5th and flush 2 starts on the 8th, it inserts the 6th and 7th as
        /// flush 1 and the 8th as flush 2. The do-while inserts at least one row, and because
        /// earlier rows all fall before the date, the first insert date is never after it.
        /// </summary>
        private void InsertDates(UpdateFlushDateRequest request, List<HouseTotalData> cycleTotals, DateTime date, int flush)
        {
            var before=cycleTotals.Where(htl => htl.Date<date).ToList();

            var dateToInsertFrom=before.Count==0?date:before.Max(htl => htl.Date).AddDays(1);

            do {

                InsertHouseTotal(request, dateToInsertFrom, date, flush);

                dateToInsertFrom=dateToInsertFrom.AddDays(1);
            } while ( dateToInsertFrom<=date );
        }

        private void InsertHouseTotal(UpdateFlushDateRequest request, DateTime dateToInsertFrom, DateTime date, int flush)
        {
            var data=new HouseTotalData();

            data.Guid=Guid.NewGuid();
            data.HouseGuid=request.HouseGuid;
            data.FarmGuid=request.FarmGuid;
            data.HouseCycleGuid=request.HouseCycleGuid;
            data.Date=dateToInsertFrom.Date;
            // Only the row on the start date opens the new flush; the filler days before it belong
            // to the previous flush. Date keeps only the day part, and Weight is left at its
            // default.
            data.Flush=( data.Date==date?flush:flush-1 );

            Database.Insert(data);

            // An insert change carries the columns set here so the receiving side can build the row.
            var change=new Change {
                TableName="HouseTotal",
                Priority=ChangePriority.Normal,
                ChangeType=ChangeType.Insert
            };

            change.Changes.Add("HTL_GUID", data.Guid);
            change.Changes.Add("HTL_FRM_GUID", data.FarmGuid);
            change.Changes.Add("HTL_HSE_GUID", data.HouseGuid);
            change.Changes.Add("HTL_HCY_GUID", data.HouseCycleGuid);
            change.Changes.Add("HTL_DATE", data.Date);
            change.Changes.Add("HTL_FLUSH", data.Flush);
            change.Changes.Add("HTL_WEIGHT", data.Weight);

            tracker.Track(change);
        }

        /// <summary>
        /// Changes the flush in place on the row taken from the cycle list, then sends an update
        /// with only the key and HTL_FLUSH.
        /// </summary>
        private void UpdateFlush(HouseTotalData houseTotalData, int flush)
        {
            houseTotalData.Flush=flush;

            Database.Update(houseTotalData);

            var change=new Change {
                TableName="HouseTotal",
                Priority=ChangePriority.Normal,
                ChangeType=ChangeType.Update
            };

            change.Changes.Add("HTL_GUID", houseTotalData.Guid);
            change.Changes.Add("HTL_FLUSH", houseTotalData.Flush);

            tracker.Track(change);
        }
    }

    /// <summary>
    /// Upserts the target yield, supervisor and target value per meter for one flush of a cycle,
    /// keyed on the cycle and the flush number.
    /// </summary>
    public class UpdateHouseCycleFlushRequestHandler:DatabaseRequestHandler<UpdateHouseCycleFlushRequest, UpdateHouseCycleFlushResponse>
    {
        private readonly IChangeTracker tracker;

        public UpdateHouseCycleFlushRequestHandler(IDatabase database, IChangeTracker tracker):base(database)
        {
            ReadOnly=false;
            this.tracker=tracker;
        }

        public override UpdateHouseCycleFlushResponse Handle(UpdateHouseCycleFlushRequest request)
        {
            var data=Database.Query<HouseCycleFlushData>("SELECT * FROM HouseCycleFlush WHERE HCF_HCY_GUID=? AND HCF_FLUSH=?", request.CycleGuid, request.Flush).FirstOrDefault();

            if ( data!=null ) {
                data.TargetYield=request.TargetYield;
                // A null Supervisor leaves SupervisorGuid null instead of failing, and that null
                // is also sent in the change.
                data.SupervisorGuid=request.Supervisor?.Guid;
                data.TargetValuePerMeter=request.TargetValuePerMetre;

                Database.Update(data);

                var change=new Sync.Change {
                    TableName="HouseCycleFlush",
                    ChangeType=ChangeType.Update,
                    Priority=ChangePriority.Normal,
                };

                change.Changes["HCF_GUID"]=data.Guid;
                change.Changes["HCF_TARGET_YIELD"]=request.TargetYield;
                change.Changes["HCF_SUPERVISOR_PKR_GUID"]=data.SupervisorGuid;
                change.Changes["HCF_TARGET_PICKING_VALUE_PER_METER"]=data.TargetValuePerMeter;

                tracker.Track(change);
            } else {
                // No row exists yet for this cycle and flush, so one is created with the house and
                // cycle keys and the same three targets.
                data=new HouseCycleFlushData();

                data.Guid=Guid.NewGuid();
                data.HouseGuid=request.HouseGuid;
                data.HouseCycleGuid=request.CycleGuid;
                data.Flush=request.Flush;
                data.TargetYield=request.TargetYield;
                data.SupervisorGuid=request.Supervisor?.Guid;
                data.TargetValuePerMeter=request.TargetValuePerMetre;

                Database.Insert(data);

                var change=new Sync.Change {
                    TableName="HouseCycleFlush",
                    ChangeType=ChangeType.Insert,
                    Priority=ChangePriority.Normal,
                };

                change.Changes["HCF_GUID"]=data.Guid;
                change.Changes["HCF_HSE_GUID"]=data.HouseGuid;
                change.Changes["HCF_HCY_GUID"]=data.HouseCycleGuid;
                change.Changes["HCF_FLUSH"]=data.Flush;
                change.Changes["HCF_TARGET_YIELD"]=request.TargetYield;
                change.Changes["HCF_SUPERVISOR_PKR_GUID"]=data.SupervisorGuid;
                change.Changes["HCF_TARGET_PICKING_VALUE_PER_METER"]=data.TargetValuePerMeter;

                tracker.Track(change);
            }

            return new UpdateHouseCycleFlushResponse();
        }
    }

    /// <summary>
    /// Saves a whole HouseData and syncs only the columns whose values differ from the stored row.
    /// </summary>
    public class UpdateHouseRequestHandler:DatabaseRequestHandler<UpdateHouseRequest, UpdateHouseResponse>
    {
        private readonly IChangeTracker changeTracker;
        private readonly Caching.ICache cache;

        public UpdateHouseRequestHandler(IDatabase database, Sync.IChangeTracker changeTracker, Caching.ICache cache):base(database)
        {
            ReadOnly=false;

            this.changeTracker=changeTracker;
            this.cache=cache;
        }

        public override UpdateHouseResponse Handle(UpdateHouseRequest request)
        {
            var newHouse=request.House;

            // The stored row must be read before the update below, since it is the only copy of
            // the old values to compare against.
            var oldHouse=Database.Get<HouseData>(newHouse.Guid);

            Database.Update(newHouse);

            var change=new Sync.Change {
                TableName="House",
                ChangeType=Sync.ChangeType.Update,
                Priority=Sync.ChangePriority.Normal,
            };

            change.Changes["HSE_GUID"]=newHouse.Guid;

            if ( oldHouse.Name!=newHouse.Name )
                change.Changes["HSE_NAME"]=newHouse.Name;
            if ( oldHouse.Area!=newHouse.Area )
                change.Changes["HSE_AREA"]=newHouse.Area;
            // A LastFillDate that changes to no value adds no column to the change.
            if ( oldHouse.LastFillDate!=newHouse.LastFillDate )
                if ( newHouse.LastFillDate.HasValue )
                    change.Changes.Add("HSE_LAST_FILL_DATE", newHouse.LastFillDate.Value);
            if ( oldHouse.Active!=newHouse.Active )
                change.Changes.Add("HSE_ACTIVE", newHouse.Active);

            // HSE_GUID is always present, so a count above one means at least one column changed.
            // When nothing differs, the database update still runs but nothing is tracked.
            if ( change.Changes.Count>1 )
                changeTracker.Track(change);

            // The "House" cache entry is removed on every call, whether or not any column changed.
            cache.Remove("House");

            return new UpdateHouseResponse();
        }
    }

    public class UpdateFlushDateRequest:Request
    {
        public Guid HouseCycleGuid { get; set; }
        public Guid HouseGuid { get; set; }
        public Guid FarmGuid { get; set; }
        /// <summary>
        /// Each tuple pairs a flush number (Item1) with that flush's start date (Item2). The
        /// handler sorts them by flush number, not by date.
        /// </summary>
        public List<Tuple<int, DateTime>> FlushDates { get; set; }

        /// <summary>
        /// Declares upward sync direction; the change records themselves are built by the handlers.
        /// </summary>
        public override SyncDirection? SyncDirection { get => Sync.SyncDirection.Up; }
    }

    public class UpdateHouseCycleFlushRequest:Request
    {
        /// <summary>
        /// Values are set only through the constructor, so a request cannot change once it is
        /// built.
        /// </summary>
        public Guid CycleGuid { get; private set; }
        public Guid HouseGuid { get; private set; }
        public int Flush { get; private set; }
        public decimal TargetYield { get; private set; }
        public ValreTra.FarmManager.Picking.Data.PickerData Supervisor { get; private set; }
        public decimal TargetValuePerMetre { get; private set; }

        public UpdateHouseCycleFlushRequest(Guid cycleGuid, Guid houseGuid, int flush, decimal targetYield, ValreTra.FarmManager.Picking.Data.PickerData supervisor, decimal targetValuePerMetre)
        {
            this.CycleGuid=cycleGuid;
            this.HouseGuid=houseGuid;
            this.Flush=flush;
            this.TargetYield=targetYield;
            this.Supervisor=supervisor;
            this.TargetValuePerMetre=targetValuePerMetre;
        }

        public override SyncDirection? SyncDirection { get => Sync.SyncDirection.Up; }
    }

    public class UpdateHouseRequest:Request
    {
        public HouseData House { get; set; }

        public override SyncDirection? SyncDirection { get => Sync.SyncDirection.Up; }
    }

    public class UpdateFlushAreaResponse:Response
    {
    }

    public class UpdateFlushDateResponse:Response
    {
    }

    public class UpdateHouseResponse:Response
    {
    }

    public class UpdateHouseCycleFlushResponse:Response
    {
    }
}
