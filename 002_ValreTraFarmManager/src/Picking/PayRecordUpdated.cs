/*
 * Wraps a list of PayRecordData that can only be set through the constructor; the list is stored
 * as given.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking
{
	public class PayRecordUpdated
	{
		public PayRecordUpdated(List<PayRecordData> d)
		{
			Records = d;
		}

		public List<PayRecordData> Records
		{ 
			get;
			private set;
		}
	}
}
