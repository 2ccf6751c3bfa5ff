/*
 * Wraps another exception, reusing its message and keeping it as the inner exception.
 */
using System;

namespace ValreTra.FarmManager.Core.Security.Cryptography
{
	public class CryptographicException : Exception
	{
		public CryptographicException(Exception cex) : base(cex.Message, cex)
		{

		}
	}
}
