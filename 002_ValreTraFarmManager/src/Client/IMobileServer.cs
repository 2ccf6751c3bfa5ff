/*
 * Shared connection state: the server URL, farm Guid and credentials, each changed through its own
 * setter method. IsAuthenticated reports whether credentials are present.
 */
using System;
using System.Net;

namespace ValreTra.FarmManager.Client
{
    public interface IMobileServer
    {
        void SetServerName(MobileServerName servername);
        MobileServerName ServerName { get; }

        Guid FarmGuid { get; }
        void SetFarmGuid(Guid farmGuid);

        bool IsAuthenticated { get; }
        NetworkCredential Credentials { get; }
        void SetCredentials(string username, string password);
    }
}
