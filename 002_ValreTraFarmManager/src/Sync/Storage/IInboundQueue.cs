/*
 * Inbound Transaction queue: Pop passes an entry and its int id to a callback, and Fail takes that
 * id.
 */
using System;

namespace ValreTra.FarmManager.Sync.Storage
{
    public interface IInboundQueue
    {
        void Push(Guid subscriptionGuid, Guid farmGuid, Transaction transaction);
        bool Pop(Action<Guid, Guid, int, Transaction> callback);
        bool IsPersistent { get; }
        int Fail(int ibqid);
    }
}
