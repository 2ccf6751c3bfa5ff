/*
 * An in-memory holder of the server name, credentials and farm Guid shared by the services.
 * IsAuthenticated becomes true as soon as SetCredentials runs, whether or not the server accepted
 * them. Until set, the name and credentials are null and FarmGuid is Guid.Empty.
 */
using System;
using System.Net;

namespace ValreTra.FarmManager.Client
{
	public class MobileServer: IMobileServer
	{
        #region IMobileServer implementation

		public void SetServerName(MobileServerName servername) {
			ServerName = servername;
		}

		public MobileServerName ServerName{ get; private set; }

        public bool IsAuthenticated 
		{
			get{
				return Credentials != null;
			}
		}

        public NetworkCredential Credentials { get;internal set; }
        public void SetCredentials(string username, string password)
		{
			Credentials = new NetworkCredential(username, password);
		}

        public Guid FarmGuid { get; private set; }
        public void SetFarmGuid(Guid farmGuid)
        {
            FarmGuid = farmGuid;
        }
        #endregion
    }
}
