using System;

namespace ValreTra.FarmManager.Infrastructure.ServiceLayer
{
	/// <summary>
	/// A message handled by the request handler registered for its type, on the queue it names.
	/// </summary>
	public abstract class Request
	{
		public virtual string DispatchQueueName { get; protected set; } = "LOCAL";

		/// <summary>
		/// The sync that follows the request once its transaction is committed; null for none.
		/// </summary>
		public virtual Sync.SyncDirection? SyncDirection => null;

		public RequestProcessingOptions ProcessingOptions { get; protected set; }
	}

	/// <summary>
	/// A request that talks to the server, so it runs on its own queue.
	/// </summary>
	public abstract class RemoteRequest : Request
	{
		protected RemoteRequest()
		{
			DispatchQueueName = "REMOTE";
		}
	}

	public class Response
	{
	}

	public class ProcessAsyncCompletedEventArgs : EventArgs
	{
		public ProcessAsyncCompletedEventArgs(Request request, Response response, Exception error)
		{
			Request = request;
			Response = response;
			Error = error;
		}

		public Request Request { get; private set; }
		public Response Response { get; private set; }
		public Exception Error { get; private set; }
	}
}
