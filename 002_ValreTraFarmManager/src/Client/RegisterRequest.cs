/*
 * A serialised registration payload with its Guids held as strings.
 * OnlineAuthenticationService.Register sends it as JSON.
 */
using System.Runtime.Serialization;

namespace ValreTra.FarmManager.Client
{
    [DataContract]
    public class RegisterRequest
    {
        [DataMember(Name = "FarmGuid")]
        public string FarmGuid { get; set; }

        [DataMember(Name = "DeviceGuid")]
        public string DeviceGuid { get; set; }

        [DataMember(Name = "DeviceName")]
        public string DeviceName { get; set; }

        [DataMember(Name = "DevicePin")]
        public string DevicePin { get; set; }
    }
}
