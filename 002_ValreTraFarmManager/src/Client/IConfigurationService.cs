/*
 * Applies a device configuration and sets up the mobile server.
 */
namespace ValreTra.FarmManager.Client
{
    public interface IConfigurationService
    {
        void UpdateConfiguration(DeviceConfiguration config);

        void SetupMobileServer();
    }
}
