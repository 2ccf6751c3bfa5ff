/*
 * One tracked change: a table name, a change type, a priority that starts at Normal, and a
 * field-to-value map created empty.
 */
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Sync
{
    public class Change
    {
		public Change()
		{
			Changes = new Dictionary<string, object> ();
			Priority = ChangePriority.Normal;
		}

		public ChangePriority Priority { get; set; }

		public String TableName{ get; set; }

		public ChangeType ChangeType { get; set; }

		public Dictionary<String, object> Changes { get; private set; }
    }
}
