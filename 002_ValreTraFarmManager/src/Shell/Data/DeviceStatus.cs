/*
 * Device states: pending, active or deactivated.
 */
namespace ValreTra.FarmManager.Shell.Data
{
    public enum DeviceStatus { Pending, Active, Deactivated}
}
