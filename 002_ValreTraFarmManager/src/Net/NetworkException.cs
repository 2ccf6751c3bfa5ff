/*
 * Network failure exception that can carry a NetworkStatus. Constructors without a status leave
 * Status at the enum's default value, and Status cannot change after construction.
 */
using System;

namespace ValreTra.FarmManager.Net
{
	public class NetworkException : Exception
	{
		public NetworkException()
		{
		}

		public NetworkException(NetworkStatus status)
		{
			Status = status;
		}
		
		public NetworkException(string message)
			: base(message)
		{
		}
		
		public NetworkException(NetworkStatus status, string message)
			: base(message)
		{
			Status = status;
		}
		
		public NetworkException(string message, Exception inner)
			: base(message, inner)
		{
		}
		
		public NetworkException(NetworkStatus status, string message, Exception inner)
			: base(message, inner)
		{
			Status = status;
		}

		public NetworkStatus Status { get; private set; }
	}
}
