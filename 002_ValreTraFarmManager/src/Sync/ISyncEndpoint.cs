/*
 * Accepts a subscription's transactions and returns them from an Anchor, with eof set through an
 * out parameter.
 */
using System.Collections.Generic;

namespace ValreTra.FarmManager.Sync
{
    public interface ISyncEndpoint
    {
        void In(Subscription subscription, List<Transaction> transactions);
        List<Transaction> Out(Subscription subscription, Anchor anchor, out bool eof);
    }
}
