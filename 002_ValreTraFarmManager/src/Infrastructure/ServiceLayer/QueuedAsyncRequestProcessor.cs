/*
 * Keeps one FIFO queue per configured name, each served by its configured number of background
 * threads that wait on the queue's monitor. ProcessAsync adds a request to the queue named by its
 * DispatchQueueName and pulses one waiting worker. The worker resolves the handler for the
 * request's type, runs it, and reports the response or the exception to the callback. Dispose sets
 * a flag and wakes every worker so that each returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ValreTra.FarmManager.Infrastructure.ServiceLayer
{
	/// <summary>
	/// One queue per configured name, each worked through by its own threads in order.
	/// </summary>
	public class QueuedAsyncRequestProcessor : IAsyncRequestProcessor
	{
		private readonly Dictionary<string, Queue<ProcessAsyncItem>> queues = new Dictionary<string, Queue<ProcessAsyncItem>>();
		private readonly IRequestHandlerResolver resolver;
		private bool disposed;

		public QueuedAsyncRequestProcessor(QueuedAsyncRequestProcessorConfiguration configuration, IRequestHandlerResolver resolver)
		{
			this.resolver = resolver;
			foreach (var queueConfiguration in configuration.Queues)
			{
				var queue = new Queue<ProcessAsyncItem>();
				queues[queueConfiguration.Name] = queue;
				for (int i = 0; i < queueConfiguration.ThreadCount; i++)
					new Thread(() => Work(queue)) { IsBackground = true, Name = queueConfiguration.Name }.Start();
			}
		}

		public void ProcessAsync(Request request, Action<ProcessAsyncCompletedEventArgs> processCompleted)
		{
			// A name with no configured queue throws KeyNotFoundException here.
			var queue = queues[request.DispatchQueueName];
			lock (queue)
			{
				queue.Enqueue(new ProcessAsyncItem { Request = request, Completed = processCompleted });
				Monitor.Pulse(queue);
			}
		}

		private void Work(Queue<ProcessAsyncItem> queue)
		{
			while (true)
			{
				ProcessAsyncItem item;
				lock (queue)
				{
					while (queue.Count == 0 && !disposed)
						Monitor.Wait(queue);
					// Checked after waking even if items remain, so requests still queued are
					// dropped once Dispose has run.
					if (disposed)
						return;
					// The skip test runs under the lock, and a skipped request's callback is never
					// invoked.
					item = queue.Dequeue();
					// A request of this type is still waiting, and it will do the same work.
					if (item.Request.ProcessingOptions == RequestProcessingOptions.SkipIfMorePending && queue.Any(q => q.Request.GetType() == item.Request.GetType()))
						continue;
				}

				Response response = null;
				Exception error = null;
				try
				{
					response = resolver.Resolve(item.Request.GetType()).Handle(item.Request, true);
				}
				catch (Exception ex)
				{
					// The exception goes to the callback rather than being thrown, so the worker
					// thread keeps running.
					error = ex;
				}
				// The callback runs on the worker thread, outside the queue lock.
				item.Completed?.Invoke(new ProcessAsyncCompletedEventArgs(item.Request, response, error));
			}
		}

		public void Dispose()
		{
			disposed = true;
			foreach (var queue in queues.Values)
				lock (queue)
					Monitor.PulseAll(queue);
		}

		private class ProcessAsyncItem
		{
			public Request Request;
			public Action<ProcessAsyncCompletedEventArgs> Completed;
		}
	}
}
