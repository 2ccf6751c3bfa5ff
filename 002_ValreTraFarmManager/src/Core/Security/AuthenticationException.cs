using System;

namespace ValreTra.FarmManager.Core.Security
{
	/// <summary>
	/// The server or the cached credentials refused the user.
	/// </summary>
	public class AuthenticationException : Exception
	{
		public AuthenticationException()
		{
		}

		public AuthenticationException(string message) : base(message)
		{
		}
	}
}
