/*
 * LogException appends the exception's text to the message and hands the combined string to Log.
 */
using System;

namespace ValreTra.FarmManager.Sync
{
    public class Logger
    {
        public static void Log(string message)
        {
        }

        public static void LogException(string message, Exception ex)
        {
            Log(message + ex);
        }
    }
}
