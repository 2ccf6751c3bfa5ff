/*
 * One upload batch from Router.GetOutboundChanges: the transactions, the anchor after them, and an
 * Eof that is false while more remain.
 */
using System.Collections.Generic;

namespace ValreTra.FarmManager.Sync
{
    public class OutboundChanges
    {
        public Anchor Anchor { get; set; }

        public List<Transaction> Transactions { get; set; }

        public bool Eof { get; set; }
    }
}
