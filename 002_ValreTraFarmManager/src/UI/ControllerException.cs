/*
 * Exception type for controller errors, offering the three usual Exception constructors and adding
 * no state of its own.
 */
using System;

namespace ValreTra.FarmManager.UI
{
    public class ControllerException : Exception
    {
        public ControllerException()
        {
        }

        public ControllerException(string message)
            : base(message)
        {
        }

        public ControllerException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
