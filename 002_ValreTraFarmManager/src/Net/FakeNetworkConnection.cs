/*
 * Reports Wi-Fi reachability on every call, regardless of the actual network state.
 */
namespace ValreTra.FarmManager.Net
{
	public class FakeNetworkConnection : INetworkConnection
	{
		public NetworkStatus GetNetworkStatus()
		{
			return NetworkStatus.ReachableViaWiFi;
		}
	}
}
