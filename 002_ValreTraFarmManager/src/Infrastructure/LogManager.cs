/*
 * Routes logging to one shared ILog. Set stores a logger, Get returns it for any type or falls
 * back to a silent DebugLog, and Log<T> reports an exception tagged with T's name.
 */
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Infrastructure
{
	public static class LogManager
	{
		static ILog logger;
		
		public static void Set(ILog log)
		{
			logger = log;
		}

		static readonly ILog DebugLog = new DebugLog();
		
		public static Func<Type, ILog> Get = type => logger ?? DebugLog;
		
		public static void Log<T>(this Exception ex)
		{
			Get (typeof(T)).Error (ex, new Dictionary<string, string>{ { "Type", typeof(T).Name } });
		}
	}
}
