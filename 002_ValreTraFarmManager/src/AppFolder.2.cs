/*
 * Names the folders the app can refer to: data, cache, bundle, logs and root.
 */
namespace ValreTra.FarmManager
{
    public enum AppFolder
    {
        Data,
        Cache,
        Bundle,
        Logs,
        Root
    }
}
