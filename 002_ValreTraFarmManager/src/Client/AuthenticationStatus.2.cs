/*
 * States an authentication check can report, including not available.
 */
namespace ValreTra.FarmManager.Client
{
    public enum AuthenticationStatus
    {
        Pending,
        Unauthorised,
        Authorised,
        NotAvailable
    }
}
