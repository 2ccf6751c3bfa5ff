/*
 * Subscribes callbacks to changes of given types or of one entity by id. The returned Guid is what
 * Unsubscribe takes.
 */
using System;

namespace ValreTra.FarmManager.Common
{
    public interface IEntityObserver
    {
        Guid Subscribe(Action callback, params Type[] typesToObserve);

        Guid Subscribe(Type typeToObserve, Action callback);

        Guid Subscribe(Type typeToObserve, object id, Action callback);

        void Unsubscribe(Guid subscriptionid);
    }
}
