/*
 * One day's worked minutes, with an abbreviated day name and a time string.
 */
using System;

namespace ValreTra.FarmManager.Picking.Entities
{
	public class PayslipTime
	{
		public DateTime Date { get; set; }

		public string Day
		{
			get { return Date.ToString("ddd"); }
			set { }
		}

		public int Minutes { get; set; }

		public string TimeString
		{
			get
			{
				var t = TimeSpan.FromMinutes(Minutes);
				// Uses Hours, so 1,500 minutes wraps to 01:00.
				return string.Format("{0:00}:{1:00}", t.Hours, t.Minutes);
			}
			set { }
		}
	}
}
