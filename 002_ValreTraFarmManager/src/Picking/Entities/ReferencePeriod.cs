/*
 * Period with an id, a date range and a week count; ToString prints short dates and a count such
 * as "(4weeks)".
 */
using System;

namespace ValreTra.FarmManager.Picking.Entities
{
	public class ReferencePeriod
	{
		public int Id { get; set; }
		public DateTime FromDate { get; set; }
		public DateTime ToDate { get; set; }
		public int WeekCount { get; set; }

		public override string ToString()
		{
			return string.Format("{0} {1:d}-{2:d} ({3}weeks)", this.Id, this.FromDate, this.ToDate, this.WeekCount);
		}
	}
}
