/*
 * Serialised registration data with FarmGuid and DeviceGuid typed as Guid, unlike
 * RegisterRequest's strings. RegistrationResponse extends it with credentials and status.
 */
using System;
using System.Runtime.Serialization;

namespace ValreTra.FarmManager.Client
{
    [DataContract]
    public class RegistrationRequest
    {
        [DataMember(Name = "FarmGuid")]
        public Guid FarmGuid { get; set; }

        [DataMember(Name = "DeviceGuid")]
        public Guid DeviceGuid { get; set; }

        [DataMember(Name = "DeviceName")]
        public string DeviceName { get; set; }

        [DataMember(Name = "DevicePin")]
        public string DevicePin { get; set; }
    }
}
