/*
 * Route permission checks. IsAllowed falls back to true when no default is given; the other two
 * also return a password.
 */
using ValreTra.FarmManager.Shell.Data;

namespace ValreTra.FarmManager.Common.Service
{
    public interface IPermissionsService
    {
        bool IsAllowed(string route, bool defaultPermission = true);

        bool ShouldAuthenticate(string route, out string password);

        PermissionAllowed GetPermission(string route, out string password);
    }
}
