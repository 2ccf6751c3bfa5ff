/*
 * Reports network reachability as unreachable, cellular or WiFi through one query.
 */
namespace ValreTra.FarmManager.Net
{
    public interface INetworkConnection
    {
        NetworkStatus GetNetworkStatus();
    }

    public enum NetworkStatus
    {
        NotReachable,
        ReachableViaCellular,
        ReachableViaWiFi
    }
}
