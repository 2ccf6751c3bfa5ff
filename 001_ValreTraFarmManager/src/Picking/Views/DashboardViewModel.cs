/*
 * Holds the figures shown on the picking dashboard and exposes them to the bound view, raising a
 * change notification for each list and for the Show flags derived from it. A caller loads the
 * statistics through Display(DashboardData) and the per-flush yield averages through
 * SetCyclePerformanceData. Picking a house row opens the flush yield target screen for that house
 * and the current date, then clears the list selection. Date changes made in the view are reported
 * through the DateSelected callback, while SetDate lets a caller set the date without triggering
 * that callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Views
{
    using System.Threading;
    using System.Threading.Tasks;

    using ValreTra.FarmManager.Houses.Service;

    /// <summary>
    /// Every list setter compares with object.Equals, which for List&lt;T&gt; is reference
    /// equality, so assigning the same instance again after changing its contents raises no
    /// notification; a new list has to be assigned for the view to refresh.
    /// </summary>
    public class DashboardViewModel : ViewModelBase, IDashboardView
    {
        private DateTime date;
        private List<DeviceStats> deviceStats;
        private List<HouseStats> houseStats;
        private List<AttendanceStats> attendanceStats;
        private HouseStats selectedHouse;
        /// <summary>
        /// -1 means no row is selected in the house list.
        /// </summary>
        private int selectedHouseIndex = -1;
        private readonly IPermissionsService permissionsService;

        private List<PickingRateStats> pickingRateStats;
        private bool hasHouseCycleInfo;

        /// <summary>
        /// Filled only by SetCyclePerformanceData; the combined total entry is always at index 0.
        /// </summary>
        private List<FlushData> cycleInfo;

        private string attendanceData;

        public DashboardViewModel(IPermissionsService permissionsService)
        {
            this.permissionsService = permissionsService;
        }

        public List<DeviceStats> DeviceStats
        {
            get { return this.deviceStats; }
            private set
            {
                if (Equals(value, this.deviceStats))
                    return;

                this.deviceStats = value;
                NotifyOfPropertyChange(() => this.DeviceStats);
                // ShowDeviceStats is computed from this list, so it is notified here as well, or
                // the section's visibility would not follow the data.
                NotifyOfPropertyChange(() => this.ShowDeviceStats);
            }
        }

        public List<HouseStats> HouseStats
        {
            get { return this.houseStats; }
            private set
            {
                if (Equals(value, this.houseStats))
                    return;

                this.houseStats = value;
                NotifyOfPropertyChange(() => this.HouseStats);
                NotifyOfPropertyChange(() => this.ShowHouseStats);
            }
        }

        public int SelectedHouseIndex
        {
            get { return this.selectedHouseIndex; }
            set
            {
                if (value == this.selectedHouseIndex)
                    return;

                this.selectedHouseIndex = value;
                NotifyOfPropertyChange(() => SelectedHouseIndex);
            }
        }

        public HouseStats SelectedHouse
        {
            get { return this.selectedHouse; }
            set
            {
                if (Equals(value, this.selectedHouse))
                    return;

                this.selectedHouse = value;
                NotifyOfPropertyChange(() => this.SelectedHouse);

                if (this.selectedHouse == null)
                    return;

                // Navigation happens only when the permission check passes; the selection is still
                // cleared afterwards either way.
                if (this.permissionsService.IsAllowed("Houses/FlushYieldTarget/Start", true))
                    Navigator.Go("Houses/FlushYieldTarget/Start?date={0}&house={1}&flush={2}&cycle={3}",
                        this.date, this.selectedHouse.Guid, this.selectedHouse.Flush, this.selectedHouse.CycleGuid);

                // After about 100 ms the selected index is set back to -1 through the
                // synchronization context captured when this line runs, normally the UI thread, so
                // the change notification is raised on that thread.
                Task.Factory.StartNew(() => { Thread.Sleep(100); }).ContinueWith(t => SelectedHouseIndex = -1,
                    TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        public string AttendanceData
        {
            get { return this.attendanceData; }
            set
            {
                if (value == this.attendanceData)
                    return;
                this.attendanceData = value;
                NotifyOfPropertyChange(() => AttendanceData);
            }
        }

        public List<AttendanceStats> AttendanceStats
        {
            get { return this.attendanceStats;}
            private set
            {
                if (Equals(value, this.attendanceStats))
                    return;

                this.attendanceStats = value;
                NotifyOfPropertyChange(() => this.AttendanceStats);
                NotifyOfPropertyChange(() => this.ShowAttendance);
            }
        }

        public List<PickingRateStats> PickingRateStats
        {
            get { return this.pickingRateStats; }
            set
            {
                if (Equals(value, this.pickingRateStats))
                    return;

                this.pickingRateStats = value;
                NotifyOfPropertyChange(() => this.PickingRateStats);
                // Both weight flags are computed from this list, so they must be notified together
                // with it.
                NotifyOfPropertyChange(() => this.ShowWeightPerHoursStats);
                NotifyOfPropertyChange(() => this.ShowWeightStats);
            }
        }

        /// <summary>
        /// The Show properties are computed from their lists and ignore assignments; the empty
        /// setters only accept writes from the binding.
        /// </summary>
        public bool ShowDeviceStats
        {
            get { return this.DeviceStats != null && this.DeviceStats.Count > 0; }
            set {}
        }

        public bool ShowHouseStats
        {
            get { return this.HouseStats != null && this.HouseStats.Count > 0; }
            set { }
        }

        public bool ShowAttendance
        {
            get { return this.AttendanceStats != null && this.AttendanceStats.Count > 0; }
            set { }
        }

        public bool ShowWeightStats
        {
            // Shown only when at least one entry has an average weight above zero; a list made up
            // only of zero weights counts as empty.
            get { return this.PickingRateStats != null && this.PickingRateStats.Count > 0 && this.PickingRateStats.Any(pr => pr.AverageWeight > 0); }
            set { }
        }

        public bool ShowWeightPerHoursStats
        {
            // Entries with a null AverageWeightPerMinute are skipped, so the section stays hidden
            // unless some entry has a positive value.
            get { return this.PickingRateStats != null && this.PickingRateStats.Count > 0 && this.PickingRateStats.Any(pr => pr.AverageWeightPerMinute.HasValue && pr.AverageWeightPerMinute.Value > 0); }
            set { }
        }

        public override string Title { get { return Locale.Current.GetText("PICKING_DASHBOARD"); } }

        /// <summary>
        /// Clears the shell's content panel first, then places this view model in it.
        /// </summary>
        public void Display()
        {
            this.shell.ResetContentPanel(true);
            this.shell.ShowInContentPanel(this, true);
        }
        public void Display(DashboardData data)
        {
            // Device, house and attendance lists are cleared before the new data is applied;
            // picking rates are not cleared, so with null data they keep their previous value.
            this.DeviceStats = null;
            this.HouseStats = null;
            this.AttendanceStats = null;
            
            if (data == null)
                return;

            this.DeviceStats = data.DeviceStats;
            this.HouseStats = data.HouseStats;
            this.PickingRateStats = data.PickingRateStats;
            this.AttendanceStats = data.AttendanceStats;
        }

        public DateTime Date
        {
            get { return this.date; }
            set
            {
                if (this.date.Equals(value))
                    return;

                this.date = value;

                NotifyOfPropertyChange("Date");

                // The handler is copied to a local before the null check and then called once with
                // the new date; SetDate below changes the date without calling it.
                var handler = this.DateSelected;

                if (handler != null)
                    handler(this.date);
            }
        }

        /// <summary>
        /// Unlike the Date setter there is no equality check, so "Date" is always notified, and
        /// DateSelected is never invoked.
        /// </summary>
        public void SetDate(DateTime date)
        {
            this.date = date;
            NotifyOfPropertyChange("Date");
        }

        public Action<DateTime> DateSelected { get; set; }

        /// <summary>
        /// Each flush becomes one FlushData with four fixed entries (12-month, 6-month, 3-month and
        /// current average) plus the 14-day and 7-day averages only when they are above zero. For
        /// example, a flush with a positive 14-day average and a 7-day average of 0 gets five
        /// entries. Neither argument may be null.
        /// </summary>
        public void SetCyclePerformanceData(List<FlushPerformace> flushes, FlushPerformace total)
        {
            var flushData = new List<FlushData>();
            var hasData = false;
            foreach (var data in flushes)
            {
                // HasHouseCycleInfo depends only on the 12-month averages of the individual
                // flushes; the total is not considered.
                if (data.TwelveMonthAverage > 0)
                    hasData = true;

                var flush = new FlushData();
                flush.Name = string.Format(Locale.Current.GetText("DASHBOARD_FLUSH_FORMAT"), data.Flush);

                flush.Data = new List<YieldData>();

                flush.Data.Add(Format(data.Flush, Locale.Current.GetText("DASHBOARD_12MONTH_AVG"), data.TwelveMonthAverage));
                flush.Data.Add(Format(data.Flush, Locale.Current.GetText("DASHBOARD_6MONTH_AVG"), data.SixMonthAverage));
                flush.Data.Add(Format(data.Flush, Locale.Current.GetText("DASHBOARD_3MONTH_AVG"), data.ThreeMonthAverage));
                flush.Data.Add(Format(data.Flush, Locale.Current.GetText("DASHBOARD_CURRENT_AVG"), data.CurrentAverage));
                if (data.LastFortnightAverage > 0)
                    flush.Data.Add(Format(data.Flush, Locale.Current.GetText("DASHBOARD_14DAY_AVG"), data.LastFortnightAverage));
                if (data.LastWeekAverage > 0)
                    flush.Data.Add(Format(data.Flush, Locale.Current.GetText("DASHBOARD_7DAY_AVG"), data.LastWeekAverage));
                

                flushData.Add(flush);
            }

            // The total's averages are computed here, before any of them are read below.
            total.CalcualateAverages();

            var totalFlushes = new FlushData();
            totalFlushes.Name = Locale.Current.GetText("DASHBOARD_TOTAL_YIELD_PER_TONNE");

            totalFlushes.Data = new List<YieldData>();

            totalFlushes.Data.Add(Format(total.Flush, Locale.Current.GetText("DASHBOARD_12MONTH_AVG"), total.TwelveMonthAverage));
            totalFlushes.Data.Add(Format(total.Flush, Locale.Current.GetText("DASHBOARD_6MONTH_AVG"), total.SixMonthAverage));
            totalFlushes.Data.Add(Format(total.Flush, Locale.Current.GetText("DASHBOARD_3MONTH_AVG"), total.ThreeMonthAverage));
            totalFlushes.Data.Add(Format(total.Flush, Locale.Current.GetText("DASHBOARD_CURRENT_AVG"), total.CurrentAverage));
            if (total.LastFortnightAverage > 0)
                totalFlushes.Data.Add(Format(total.Flush, Locale.Current.GetText("DASHBOARD_14DAY_AVG"), total.LastFortnightAverage));
            if (total.LastWeekAverage > 0)
                totalFlushes.Data.Add(Format(total.Flush, Locale.Current.GetText("DASHBOARD_7DAY_AVG"), total.LastWeekAverage));

            // The total is put before all per-flush entries.
            flushData.Insert(0, totalFlushes);

            this.CycleInfo = flushData;
            this.HasHouseCycleInfo = hasData;
        }

        /// <summary>
        /// Converts to double and rounds to one decimal, e.g. flush 3 with 23.46 gives ("3", label,
        /// 23.5).
        /// </summary>
        private static YieldData Format(int flush, string label, decimal val)
        {
            return new YieldData(flush.ToString(), label, Math.Round(Convert.ToDouble(val), 1));
        }

        public List<FlushData> CycleInfo
        {
            get { return this.cycleInfo; }
            set
            {
                if (Equals(value, this.cycleInfo))
                    return;

                this.cycleInfo = value;
                NotifyOfPropertyChange(() => this.CycleInfo);
            }
        }

        public bool HasHouseCycleInfo
        {
            get { return this.hasHouseCycleInfo; }
            private set
            {
                if (value.Equals(this.hasHouseCycleInfo))
                    return;

                this.hasHouseCycleInfo = value;
                NotifyOfPropertyChange(() => this.HasHouseCycleInfo);
            }
        }

        /// <summary>
        /// Read from the farm configuration on every access; assignments are ignored.
        /// </summary>
        public WeightUnit WeightUnit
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
                // The configured currency is mapped to its symbol by the current locale on each
                // read.
                return Locale.Current.GetCurrencySymbol(FarmConfiguration.Currency);
            }
            set
            {
                
            }
        }
    }

    /// <summary>
    /// The display text of a FlushData is its Name.
    /// </summary>
    public class FlushData
    {
        public override string ToString()
        {
            return Name;
        }
        public string Name { get; set; }
        public List<YieldData> Data { get; set; }
    }

    public class YieldData
    {
        public YieldData(string flush, string label, double round)
        {
            Flush = flush;
            Period = label;
            Yield = round;
        }

        public string Flush { get; set; }
        public string Period { get; set; }
        public double Yield { get; set; }
        /// <summary>
        /// The display text of a YieldData is its flush number, not its period or value.
        /// </summary>
        public override string ToString()
        {
            return Flush;
        }
    }
}
