/*
 * Loads and saves the registration response; forceLoad is false when the caller omits it.
 */
namespace ValreTra.FarmManager.Client
{
    public interface IRegistrationService
    {
        RegistrationResponse LoadRegistrationResponse(bool forceLoad = false);

        void SaveRegistrationResponse(RegistrationResponse response);
    }
}
