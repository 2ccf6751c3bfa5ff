/*
 * The base exception for server errors, from which ActivationException derives. Its constructors
 * only forward the message and inner exception to Exception.
 */
using System;

namespace ValreTra.FarmManager.Client
{
    public class MobileServerException : Exception
    {
        public MobileServerException()
        {
        }

        public MobileServerException(string message)
            : base(message)
        {
        }

        public MobileServerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
