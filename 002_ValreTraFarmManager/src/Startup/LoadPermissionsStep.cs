/*
 * Loads this device's permissions into the permissions service and keeps them current. Initialize
 * resolves the database, device info, permissions service and change observer, then queries once.
 * It then subscribes, so the query reruns whenever the observer reports a change to
 * DevicePermission. Perform only advances.
 */
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Device;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.Sync;
using MD = ValreTra.FarmManager.Shell.Data;

namespace ValreTra.FarmManager.Startup
{
    public class LoadPermissionsStep : ProcedureStepBase
    {
        private IDatabase db;
        private IDeviceInfo userService;
        private IPermissionsService permissionsService;
        private IChangeObserver observer;

        public override void Initialize()
        {
            db = ServiceLocator.Current.GetInstance<IDatabase>();
            userService = ServiceLocator.Current.GetInstance<IDeviceInfo>();

            // GetPermissions casts this to the concrete PermissionsService to call Setup. The
            // registered IPermissionsService must therefore be that class or derive from it, or an
            // InvalidCastException is thrown.
            permissionsService = (IPermissionsService)ServiceLocator.Current.GetInstance<IPermissionsService>();
            observer = ServiceLocator.Current.GetInstance<IChangeObserver>();
            GetPermissions();
            observer.Subscribe("DevicePermission", GetPermissions);
        }

        private void GetPermissions()
        {
            db.RunInTransaction(() =>
            {
                var result = db.Query<DevicePermissionData>("SELECT * FROM DevicePermission WHERE DPM_DEV_GUID=?", userService.UniqueIdentity);
                ((PermissionsService)permissionsService).Setup(result);
            });
        }

        public override void Perform(IProcedure procedure, StepDirection stepDirection)
        {
            procedure.Next();
        }
    }
}
