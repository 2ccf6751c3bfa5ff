/*
 * Remote request carrying account credentials plus the farm and device details used to register a
 * device. RegisterRequestHandler passes the credentials to the authentication service and converts
 * the two Guids to strings.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Shell.Service
{
    using System;

    public class RegisterRequest : RemoteRequest
	{
		public string Username
		{
			get;
			set;
		}

		public string Password
		{
			get;
			set;
		}

        public Guid FarmGuid
		{
			get;
			set;
		}
        
        public Guid DeviceGuid
        {
            get;
            set;
        }

        public string DeviceName
        {
            get;
            set;
        }

        public string DevicePin
        {
            get;
            set;
        }
    }
}
