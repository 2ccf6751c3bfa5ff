using System;
using System.Collections.Concurrent;
using System.Linq;

namespace ValreTra.FarmManager.Infrastructure.ServiceLayer
{
	/// <summary>
	/// Finds the handler of a request by the request's exact type, in the request's assembly.
	/// </summary>
	public class RequestHandlerResolver : IRequestHandlerResolver
	{
		static readonly ConcurrentDictionary<Type, Type> handlerTypes = new ConcurrentDictionary<Type, Type>();

		public IRequestHandler Resolve(Type requestType)
		{
			var handlerType = handlerTypes.GetOrAdd(requestType, FindHandlerType);
			return (IRequestHandler)Container.Current.Resolve(handlerType);
		}

		static Type FindHandlerType(Type requestType)
		{
			var handlerType = requestType.Assembly.GetTypes().FirstOrDefault(t => t.IsClass && !t.IsAbstract && t.GetInterfaces().Any(i =>
				i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IRequestHandler<,>) && i.GetGenericArguments()[0] == requestType));
			return handlerType ?? throw new InvalidOperationException("No request handler for " + requestType.FullName);
		}
	}
}
