/*
 * Thrown by JsonSerialization to wrap any serializer failure, keeping the original as the inner
 * exception.
 */
using System;

namespace ValreTra.FarmManager.Json
{
	public class JsonException : Exception
	{
		public JsonException()
		{
		}
		
		public JsonException(string message) : base(message)
		{
		}
		
		public JsonException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
