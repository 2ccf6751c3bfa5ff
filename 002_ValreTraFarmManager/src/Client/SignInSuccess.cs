/*
 * Declares an internal SignInSuccess class in the Client namespace with no members.
 */
namespace ValreTra.FarmManager.Client
{
    internal class SignInSuccess
    {
    }
}
