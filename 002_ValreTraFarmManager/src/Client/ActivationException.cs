/*
 * An exception type deriving from MobileServerException, so handlers that catch that base type
 * also catch it. Its three constructors only forward to the base.
 */
using System;

namespace ValreTra.FarmManager.Client
{
    public class ActivationException : MobileServerException
    {
        public ActivationException()
        {
        }

        public ActivationException(string message)
            : base(message)
        {
        }

        public ActivationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
