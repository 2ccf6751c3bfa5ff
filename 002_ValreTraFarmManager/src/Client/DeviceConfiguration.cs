/*
 * Serialised server settings: the host name and whether to use https. ConfigurationService passes
 * both to MobileServerName, which builds the service URL.
 */
using System.Runtime.Serialization;

namespace ValreTra.FarmManager.Client
{
    [DataContract]
	public class DeviceConfiguration 
	{
        public DeviceConfiguration(string name, bool isSecured)
        {
            ServerName = name;
            IsSecured = isSecured;
        }

        [DataMember(Name = "ServerName")]
        public string ServerName {get;set;}

        [DataMember(Name = "IsSecured")]
        public bool IsSecured {get;set;}
	}
}
