/*
 * Logs an exception through an injectable logger.
 */
using System;

namespace ValreTra.FarmManager.Core
{
    public interface ILogger
    {
        void Log(Exception ex);
    }
}
