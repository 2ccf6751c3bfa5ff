using System;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking
{
	/// <summary>
	/// Message giving the date for which time was imported.
	/// </summary>
	public class TimeImported
	{
		public DateTime Date
		{
			get;
			set;
		}
	}
}
