/*
 * Sync serializer that hands both serializing and deserializing to the shared JsonSerialization
 * helper, so sync text goes through that one helper.
 */
using ValreTra.FarmManager.Sync;
using Newtonsoft.Json;
using ValreTra.FarmManager.Json;

namespace ValreTra.FarmManager.SyncRouter
{
    public class SyncSerializer : ISyncSerializer
    {        
        public SyncSerializer()
        {
        }

        public string Serialize(object o)
        {
            return JsonSerialization.Serialize(o);
        }

        public T Deserialize<T>(string text)
        {
            return JsonSerialization.Deserialize<T>(text);
        }
    }
}
