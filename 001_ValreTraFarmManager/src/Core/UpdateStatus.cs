/*
 * States an update check or install can be in, from unknown to error.
 */
namespace ValreTra.FarmManager.Core
{
    public enum UpdateStatus
    {
        Unknown,
        Checking,
        Available,
        UpToDate,
        Installing,
        Updated,
        Error
    }
}
