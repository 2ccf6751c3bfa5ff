/*
 * Remote request carrying a device GUID, a farm GUID and credentials, which the sign-in flow fills
 * from the saved registration.
 */
using System;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Shell.Service
{
    public class AuthenticateRequest : RemoteRequest
    {
        public Guid DeviceGuid { get; set; }
        public Guid FarmGuid { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
