/*
 * Holds the server name, credentials and farm Guid for the mobile server. Each value is read
 * through a property and changed through its own Set method.
 */
using System;
using System.Net;

namespace ValreTra.FarmManager.Client
{
    public interface IMobileServer
    {
        void SetServerName(MobileServerName serverName);
        MobileServerName ServerName { get; }
        bool IsAuthenticated { get; }
        NetworkCredential Credentials { get; }
        void SetCredentials(string username, string password);
        Guid FarmGuid { get; }
        void SetFarmGuid(Guid farmGuid);
    }
}
