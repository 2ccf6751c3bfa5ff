/*
 * Collects named queue settings, each with a thread count, in the order they are added.
 */
using System.Collections.Generic;

namespace ValreTra.FarmManager.Infrastructure
{
    public class QueuedAsyncRequestProcessorConfiguration
    {
        /// <summary>
        /// Returns this so that calls chain, as in Add(2, "a").Add(1, "b"), which yields two
        /// queues; counts and names are not checked.
        /// </summary>
        public QueuedAsyncRequestProcessorConfiguration Add(int threadCount, string name)
        {
            queues.Add(new QueueConfiguration { ThreadCount = threadCount, Name = name });
            return this;
        }

        public IEnumerable<QueueConfiguration> Queues => queues;

        private readonly List<QueueConfiguration> queues = new List<QueueConfiguration>();

        public class QueueConfiguration
        {
            public int ThreadCount { get; set; }
            public string Name { get; set; }
        }
    }
}
