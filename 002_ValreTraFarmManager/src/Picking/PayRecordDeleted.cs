/*
 * Holds a single settable Guid and no other data.
 */
using System;

namespace ValreTra.FarmManager.Picking
{
	public class PayRecordDeleted
	{
		public Guid Guid
		{
			get;
			set;
		}
	}
}
