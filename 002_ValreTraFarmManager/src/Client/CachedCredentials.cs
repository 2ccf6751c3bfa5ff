/*
 * A serialised record of offline credentials. The offline authentication service stores a SHA256
 * password hash and an ExpiryDate here, and reads neither ID, SyncInterval nor RememberPassword.
 * ExpiryDate is checked only when CredentialsExpiry is positive.
 */
using System;
using System.Runtime.Serialization;

namespace ValreTra.FarmManager.Client
{
    [DataContract]
    public class CachedCredentials
    {
        [DataMember(Name = "Password")]
        public string Password { get; set; }

        [DataMember(Name = "ID")]
        public int ID { get; set; }

        [DataMember(Name = "SyncInterval")]
        public int SyncInterval { get; set; }

        [DataMember(Name = "RememberPassword")]
        public bool RememberPassword { get; set; }

        [DataMember(Name = "ExpiryDate")]
        public DateTime ExpiryDate { get; set; }

        [DataMember(Name = "CredentialsExpiry")]
        public int CredentialsExpiry { get; set; }
    }
}
