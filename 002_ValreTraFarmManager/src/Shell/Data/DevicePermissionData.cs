using System;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Shell.Data
{
    /// <summary>
    /// What a device may do with one permission (a route or action), stored in the DevicePermission table.
    /// </summary>
    public class DevicePermissionData
    {
        public Guid Guid { get; set; }
        public Guid DeviceGuid { get; set; }
        public string DevicePermission { get; set; }
        public PermissionAllowed Allowed { get; set; }
        public string Password { get; set; }
    }

    public class DevicePermissionDataMap : ClassMap<DevicePermissionData>
    {
        public DevicePermissionDataMap()
        {
            Table("DevicePermission");
            PrimaryKey(p => p.Guid, "DPM_GUID");
            Map(p => p.DeviceGuid, "DPM_DEV_GUID").Indexed();
            Map(p => p.DevicePermission, "DPM_PERMISSION");
            Map(p => p.Allowed, "DPM_ALLOWED");
            Map(p => p.Password, "DPM_PASSWORD");
        }
    }
}
