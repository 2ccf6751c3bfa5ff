/*
 * Converts a Change into a Transaction and hands it to the sync client. Each call gets a fresh
 * Guid, the priority as an integer, and the change type's name in upper case. Field names and
 * their string values go into two parallel lists, in the dictionary's enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ValreTra.FarmManager.Sync
{
    public class ChangeTracker : IChangeTracker
    {
        private readonly ISyncClient client;

        public ChangeTracker(ISyncClient client)
        {
            if (client == null)
                throw new ArgumentNullException("client");
            this.client = client;
        }

        public void Track(Change change)
        {
            if (change == null)
                throw new ArgumentNullException("change");

            string txnguid=Guid.NewGuid().ToString();

            var t = new Transaction();
            t.txnguid = txnguid;
            t.priority = (int)change.Priority;
            t.txnType = change.ChangeType.ToString().ToUpper();
            t.table=change.TableName;

            t.fn=new List<String>();
            t.fv=new List<String>();
            foreach (KeyValuePair<String, Object> kvp in change.Changes)
            {
                t.fn.Add(kvp.Key);
                t.fv.Add(ConvertToString(kvp.Value));
            }

            client.SaveChange(t);
		}
			
		private string ConvertToString(Object value)
        {
            if (value == null)
                return null;

            var type = GetUnderlyingType(value);

            // Null stays null. Booleans become "Y" or "N", Guids are upper-cased, and numbers use
            // the invariant culture, so 1.5m becomes "1.5". An enum keeps only the first letter of
            // its name, so a member named Active would become "A".
            if (type == typeof(Boolean))
                return ((bool)value)?"Y":"N";

            if (type == typeof(Guid))
                return value.ToString().ToUpper();

            if (type == typeof(DateTime))
                return ((DateTime)value).ToISO8601DateTimeString();

            if (type.IsEnum)
                return value.ToString().Substring(0,1);

            if (type == typeof(decimal))
                return ((decimal)value).ToString(CultureInfo.InvariantCulture);

            if (type == typeof(double))
                return ((double)value).ToString(CultureInfo.InvariantCulture);

            if (type == typeof(int))
                return ((int)value).ToString(CultureInfo.InvariantCulture);

            return value.ToString();
        }

        Type GetUnderlyingType(Object o)
        {
            Type type= o.GetType();
            return Nullable.GetUnderlyingType(type) ?? type;
        }
    }
}
