/*
 * Declares the request/response service layer. A dispatcher executes a typed Request and reports
 * back through one callback carrying request, response and exception; a resolver maps a request
 * Type to a handler.
 */
using System;

namespace ValreTra.FarmManager.Infrastructure.ServiceLayer
{
	public interface IAsyncRequestProcessor : IDisposable
	{
		void ProcessAsync(Request request, Action<ProcessAsyncCompletedEventArgs> processCompleted);
	}

	public interface IRequestDispatcher
	{
		void Execute<TRequest, TResponse>(TRequest request, Action<TRequest, TResponse, Exception> callback) where TRequest : Request where TResponse : Response;
	}

	public interface IRequestHandler
	{
		Response Handle(Request request, bool isRoot);
	}

	public interface IRequestHandlerResolver
	{
		IRequestHandler Resolve(Type requestType);
	}

	/// <summary>
	/// The in/out variance lets a handler typed for a base request stand where a derived one is
	/// expected.
	/// </summary>
	public interface IRequestHandler<in TRequest, out TResponse> : IRequestHandler
		where TRequest : Request
		where TResponse : Response
	{
		TResponse Handle(TRequest request);
	}

	public enum RequestProcessingOptions
	{
		None,
		SkipIfMorePending,
	}
}
