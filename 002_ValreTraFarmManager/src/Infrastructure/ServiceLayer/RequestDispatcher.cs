using System;
using ValreTra.FarmManager.Infrastructure.Events;

namespace ValreTra.FarmManager.Infrastructure.ServiceLayer
{
	/// <summary>
	/// Hands requests to the queues and calls back on the UI thread.
	/// </summary>
	public class RequestDispatcher : IRequestDispatcher
	{
		private readonly IAsyncRequestProcessor processor;
		private readonly IDispatcherFacade dispatcher;

		public RequestDispatcher(IAsyncRequestProcessor processor, IDispatcherFacade dispatcher)
		{
			this.processor = processor;
			this.dispatcher = dispatcher;
		}

		public void Execute<TRequest, TResponse>(TRequest request, Action<TRequest, TResponse, Exception> callback)
			where TRequest : Request
			where TResponse : Response
		{
			processor.ProcessAsync(request, e =>
			{
				if (callback != null)
					dispatcher.BeginInvoke(new Action(() => callback(request, e.Response as TResponse, e.Error)));
			});
		}
	}

	public static class RequestDispatcherExtensions
	{
		/// <summary>
		/// The form without the response type: the callback uses the response through its runtime type.
		/// </summary>
		public static void Execute<TRequest>(this IRequestDispatcher dispatcher, TRequest request, Action<TRequest, dynamic, Exception> callback)
			where TRequest : Request
		{
			dispatcher.Execute<TRequest, Response>(request, (req, res, ex) => callback(req, res, ex));
		}
	}
}
