/*
 * Bundles the device, house, attendance and picking-rate statistics lists shown together on a
 * dashboard; none of the lists is initialised here.
 */
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Entities
{
    public class DashboardData
    {
        public List<DeviceStats> DeviceStats { get; set; }

        public List<HouseStats> HouseStats { get; set; }

        public List<AttendanceStats> AttendanceStats { get; set; }

        public List<PickingRateStats> PickingRateStats { get; set; }
    }
}
