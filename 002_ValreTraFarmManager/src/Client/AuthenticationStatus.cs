/*
 * The outcome of authentication. NotAvailable means no answer could be obtained, which is distinct
 * from a refusal.
 */
namespace ValreTra.FarmManager.Client
{
    public enum AuthenticationStatus
    {
        NotAvailable,
        Unauthorised,
        Authorised
    }
}
