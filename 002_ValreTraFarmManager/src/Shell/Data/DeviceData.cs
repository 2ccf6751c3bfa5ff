using System;

namespace ValreTra.FarmManager.Shell.Data
{
    /// <summary>
    /// A device registered to the farm, stored in the Device table.
    /// </summary>
    public class DeviceData
    {
        public Guid Guid { get; set; }
        public Guid FarmGuid { get; set; }
        public string Name { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? DeactivatedDate { get; set; }
        public DeviceStatus Status { get; set; }
        public string Pin { get; set; }
    }
}
