/*
 * Registration states: missing, success or pending.
 */
namespace ValreTra.FarmManager.Client
{
    public enum RegistrationStatus
    {
        Missing,
        Success,
        Pending
    }
}
