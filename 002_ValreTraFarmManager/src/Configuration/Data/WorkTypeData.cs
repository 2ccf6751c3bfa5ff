/*
 * Holds one work type row: rates, overtime settings, picking targets and the paid-break flag,
 * which WorkTypeTypeDataMap maps to columns. Only Name raises a change notification.
 */
using System;
using System.ComponentModel;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Configuration.Data
{
	public class WorkTypeData:INotifyPropertyChanged
	{
		public Guid Guid { get; set; }
		public Guid FarmGuid { get; set; }

		private string name;

		public string Name
		{
			get { return name; }
			set { name = value; OnPropertyChanged(nameof(Name)); }
		}

		public WorkTypeType Type { get; set; }
		public decimal HourRate { get; set; }
		public decimal? SalaryRate { get; set; }
		public bool HasOvertime { get; set; }
		public decimal? OvertimeStartHours { get; set; }
		public decimal? OvertimeRateFactor { get; set; }
		public Guid? NonPickingWorktypeGuid { get; set; }
		public decimal? TargetPickingWeight { get; set; }
		public decimal? TargetPickingWeightPerHour { get; set; }
		public string PaidBreaks { get; set; }

		/// <summary>
		/// Boolean view of the stored PaidBreaks text. "Y" in either case reads as true, and any
		/// other value or null reads as false. Setting it writes "Y" or "N".
		/// </summary>
		public bool IsPaidBreaks
		{
			get { return string.Equals("Y", PaidBreaks, StringComparison.OrdinalIgnoreCase); }
			set { PaidBreaks = value? "Y":"N"; }
		}

		/// <summary>
		/// Excluded from column mapping; only NonPickingWorktypeGuid is stored.
		/// </summary>
		[Ignore]
		public WorkTypeData NonPickingWorktype { get; set; }


		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}

}
