/*
 * Holds one work type break row and maps it to the WorkTypeBreak table. TimeFromStart and
 * FixedDuration raise change notifications so a bound view can refresh. TimeFromStart announces
 * the derived TimeFromStartAsDate text rather than its own name.
 */
using System;
using System.ComponentModel;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Configuration.Data
{
	public class WorkTypeBreakData:INotifyPropertyChanged
	{
		public Guid Guid { get; set; }
		public Guid WorkTypeGuid { get; set; }
		public DateTime SetTime { get; set; }
		private int timeFromStart;
		public int TimeFromStart
		{
			get { return timeFromStart; }
			set
			{
				timeFromStart = value; DoPropertyChanged(nameof(TimeFromStartAsDate));
			}
		}
		public bool IsFixedDuration { get; set; }
		public bool IsSetTime { get; set; }
		private int fixedDuration;
		public int FixedDuration {
			get { return fixedDuration; }
			set { fixedDuration = value; DoPropertyChanged(nameof(FixedDuration)); }
		}

		/// <summary>
		/// Not mapped to a column. The minutes are shown as a time of day: 90 gives 1 h 30 min,
		/// formatted as "01:30". Whole days are dropped, so 1500 minutes also shows as "01:00".
		/// Negative minutes give negative hours, which the DateTime constructor rejects with an
		/// exception.
		/// </summary>
		[Ignore]
		public string TimeFromStartAsDate
		{
			get
			{
				var x = TimeSpan.FromMinutes(TimeFromStart);
				return new DateTime(1, 1, 1, x.Hours, x.Minutes, 0).ToString("HH:mm");
			}
			set
			{ 
				
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Listeners receive the given property name; a null PropertyChanged means no listeners,
		/// and then nothing is raised.
		/// </summary>
		private void DoPropertyChanged(string property)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
		}
	}

	public class WorkTypeBreakDataMap:ClassMap<WorkTypeBreakData>
    {
        public WorkTypeBreakDataMap()
        {
            Table("WorkTypeBreak");
            PrimaryKey(w => w.Guid, "BRK_GUID");
            Map(w => w.WorkTypeGuid, "BRK_WKT_GUID");
            Map(w=>w.SetTime, "BRK_SET_TIME");
            Map(w => w.IsSetTime, "BRK_IS_SET_TIME_DATA"); 
            Map(w => w.IsFixedDuration, "BRK_IS_FIXED_DURATION");
            Map(w => w.FixedDuration, "BRK_FIXED_DURATION");
            Map(w => w.TimeFromStart, "BRK_TIME_FROM_START");
        }
    }
}
