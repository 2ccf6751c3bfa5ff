/*
 * Implements ILog with empty methods, so every message and exception is discarded; LogManager
 * returns it whenever no logger has been set.
 */
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Infrastructure
{
	public class DebugLog : ILog
	{
		public void Info(string format, params object[] args)
		{
		}
		
		public void Warn(string format, params object[] args)
		{
		}
		
		public void Error(Exception exception, IDictionary<string, string> properties = null)
		{
		}

		public void Error(Exception exception, string format, params object[] args)
		{
		}
	}
}
