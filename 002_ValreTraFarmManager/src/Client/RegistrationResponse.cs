/*
 * Registration data plus the returned username, password, ticket and status.
 * OnlineAuthenticationService updates its DevicePin whenever the server reports a different one.
 */
using System.Runtime.Serialization;

namespace ValreTra.FarmManager.Client
{
    [DataContract]
    public class RegistrationResponse : RegistrationRequest
    {
        [DataMember(Name = "Username")]
        public string Username { get; set; }

        [DataMember(Name = "Password")]
        public string Password { get; set; }

        [DataMember(Name = "Ticket")]
        public string Ticket { get; set; }

        [DataMember(Name = "Status")]
        public RegistrationStatus Status { get; set; }
    }
}
