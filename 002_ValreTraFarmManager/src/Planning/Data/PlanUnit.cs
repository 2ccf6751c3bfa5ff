/*
 * Units a plan quantity may be expressed in: tonnes or meters.
 */
namespace ValreTra.FarmManager.Planning.Data
{
    public enum PlanUnit { Tonne, Meter}
}
