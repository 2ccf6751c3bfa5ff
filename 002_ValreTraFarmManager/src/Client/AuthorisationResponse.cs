/*
 * The result of authorising a username and password. A new instance starts as Authorised, so code
 * that builds one must set Status to report any other outcome.
 */
using System.Runtime.Serialization;

namespace ValreTra.FarmManager.Client
{
    [DataContract]
    public class AuthorisationResponse
    {
        public AuthorisationResponse()
        {
            Status = AuthenticationStatus.Authorised;
        }

        [DataMember(Name = "FarmGuid")]
        public string FarmGuid { get; set; }

        [DataMember(Name = "Status")]
        public AuthenticationStatus Status { get; set; }
    }
}
