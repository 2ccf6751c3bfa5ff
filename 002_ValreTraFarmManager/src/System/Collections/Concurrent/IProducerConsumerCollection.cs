/*
 * Producer-consumer collection contract: TryAdd and TryTake report success as a bool, and CopyTo
 * and ToArray copy items out.
 */
using System.Collections;
using System.Collections.Generic;

namespace System.Collections.Concurrent
{
    public interface IProducerConsumerCollection<T> :
    IEnumerable<T>,
    ICollection
{
    void CopyTo(T[] array, int index);
    bool TryAdd(T item);
    bool TryTake(out T item);
    T[] ToArray();
}
}
