/*
 * Thrown when a URL has no matching route or when an action parameter cannot be bound.
 */
using System;

namespace ValreTra.FarmManager.UI
{
	public class RoutingException : Exception
	{
		public RoutingException()
		{	
		}

		public RoutingException(string message)
			: base(message)
		{	
		}

		public RoutingException(string message, Exception inner)
			: base(message, inner)
		{	
		}
	}
}
