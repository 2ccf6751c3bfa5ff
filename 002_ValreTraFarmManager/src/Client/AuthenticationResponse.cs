/*
 * The result of an authentication attempt. Status and DevicePin are serialised data members.
 * Provider is not serialised; the services set it in code after building or parsing a response.
 */
using System.Runtime.Serialization;

namespace ValreTra.FarmManager.Client
{
    [DataContract]
    public class AuthenticationResponse
    {
        [DataMember(Name = "Status")]
        public AuthenticationStatus Status { get; set; }

        [DataMember(Name = "DevicePin")]
        public string DevicePin { get; set; }

        public IAuthenticationProvider Provider { get; set; }
    }
}
