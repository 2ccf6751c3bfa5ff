/*
 * One row change: fn and fv are parallel lists of field names and values, txnType is a
 * TransactionType string, and priority with obqid are what anchors compare.
 */
using System.Collections.Generic;

namespace ValreTra.FarmManager.Sync
{
    public class Transaction
    {
        public List<string> fn { get; set; }

        public List<string> fv { get; set; }

        public int obqid { get; set; }

        public int priority { get; set; }

        public string table { get; set; }

        public string txnType { get; set; }

        public string txnguid { get; set; }
    }
}
