/*
 * Wraps a message object, a queue name and a date for queueing, and syncs up.
 */
using System;

using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Integration.Service
{
	public class AddMessageRequest : Request
	{
		public string Queue { get; private set; }

		public object Content { get; private set; }

		public DateTime Date { get; private set; }

		/// <summary>
		/// Content and queue must not be null. The date is taken as given, and the properties can't
		/// be changed after construction.
		/// </summary>
		public AddMessageRequest(object content, string queue, DateTime date)
		{
			if (content == null)
				throw new ArgumentNullException("content");
			if (queue == null)
				throw new ArgumentNullException("queue");
			Content = content;
			Queue = queue;
			Date = date;
		}

		public override SyncDirection? SyncDirection
		{
			get { return Sync.SyncDirection.Up; }
		}
	}
}
