/*
 * Serializes and deserializes with Json.NET using the same settings both ways. Null members are
 * left out, and type names are written only where a value's runtime type differs from its declared
 * type, so polymorphic values round-trip. Any exception is wrapped in JsonException.
 */
using System;
using Newtonsoft.Json;

namespace ValreTra.FarmManager.Json
{
	public class JsonSerialization
	{
		public static string Serialize(object o)
		{
			try {
				return JsonConvert.SerializeObject(o, Formatting.None, new JsonSerializerSettings {
					NullValueHandling = NullValueHandling.Ignore,
					TypeNameHandling = TypeNameHandling.Auto
				});
			}
			catch (Exception e) {
				throw new JsonException("Unable to Serialize object", e);
			}
		}
		
		public static T Deserialize<T>(string o)
		{
			try {
				return JsonConvert.DeserializeObject<T>(o, new JsonSerializerSettings() {
					NullValueHandling = NullValueHandling.Ignore,
					TypeNameHandling = TypeNameHandling.Auto
				});
			}
			catch (Exception e) {
				throw new JsonException("Unable to Deserialize object", e);
			}
		}
	}
}
