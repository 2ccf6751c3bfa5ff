/*
 * Thrown by ViewFactory when a requested view interface does not extend IView.
 */
using System;

namespace ValreTra.FarmManager.UI
{
	public class ViewFactoryException : Exception
	{
		public ViewFactoryException()
		{
		}
		
		public ViewFactoryException(string message) : base(message)
		{
		}
		
		public ViewFactoryException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
