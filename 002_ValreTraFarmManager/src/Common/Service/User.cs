/*
 * Pairs network credentials with a farm Guid. Both are set once in the constructor and exposed
 * through IUser with private setters.
 */
using System;
using System.Net;

namespace ValreTra.FarmManager.Common.Service
{
    public class User : IUser
    {
        public User(NetworkCredential credentials, Guid farmGuid)
        {
            Credentials = credentials;
            FarmGuid = farmGuid;
        }
        #region IUser implementation

        public Guid FarmGuid
        {
            get;
            private set;
        }

        public NetworkCredential Credentials { get; private set; }

        #endregion
        
    }
}
