/*
 * Login outcomes, the current user's farm Guid and credentials, and a service that logs in with
 * device, farm and user credentials.
 */
using System;
using System.Net;

namespace ValreTra.FarmManager.Common.Service
{
    public enum LoginResult { Failed, OK, Unavailable }
    public interface IUser
    {
        Guid FarmGuid {get;}

        NetworkCredential Credentials { get; }
    }

    public interface IUserService
    {
        IUser User { get;  }


        LoginResponse Login(Guid deviceGuid, Guid farmGuid, string username, string password);
    }
}
