/*
 * An exception type with the standard constructors, plus one that formats the message with
 * string.Format first.
 */
using System;

namespace ValreTra.FarmManager
{
    public class KeychainException: Exception
    {
	 	public KeychainException()
		{
		}

	    public KeychainException(string message, params object[] args)
			: this(string.Format(message, args))
		{
		}

		public KeychainException(string message)
			: base(message)
		{
		}

		public KeychainException(string message, Exception inner)
			: base(message, inner)
		{
		}
    }
}
