namespace ValreTra.FarmManager.Infrastructure.ServiceLayer
{
	public abstract class RequestHandler<TRequest, TResponse> : IRequestHandler<TRequest, TResponse>
		where TRequest : Request
		where TResponse : Response
	{
		public abstract TResponse Handle(TRequest request);

		public virtual Response Handle(Request request, bool isRoot)
		{
			return Handle((TRequest)request);
		}

		/// <summary>
		/// Runs a nested request inside this one, so it joins the root request's transaction.
		/// </summary>
		protected TNestedResponse Execute<TNestedRequest, TNestedResponse>(TNestedRequest request)
			where TNestedRequest : Request
			where TNestedResponse : Response
		{
			return (TNestedResponse)ServiceLocator.Current.GetInstance<IRequestHandlerResolver>().Resolve(request.GetType()).Handle(request, false);
		}

		/// <summary>
		/// The untyped form: the response is used through its runtime type.
		/// </summary>
		protected dynamic Execute(Request request)
		{
			return Execute<Request, Response>(request);
		}

		/// <summary>
		/// Queues the request as a new root request, with its own transaction.
		/// </summary>
		protected void ExecuteAsync<TNestedRequest, TNestedResponse>(TNestedRequest request)
			where TNestedRequest : Request
			where TNestedResponse : Response
		{
			ServiceLocator.Current.GetInstance<IAsyncRequestProcessor>().ProcessAsync(request, e => { });
		}
	}
}
