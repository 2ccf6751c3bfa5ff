/*
 * Holds the process-wide network connection. It starts with a fake always-on-Wi-Fi connection
 * until SetConnection replaces it.
 */
using System;

namespace ValreTra.FarmManager.Net
{
	public static class Network
	{
		static Network()
		{
			Connection = new FakeNetworkConnection();
		}

		public static event Action<bool> ActiveChanged;

		public static INetworkConnection Connection { get; private set; }
	
		public static void SetConnection(INetworkConnection connection)
		{
			Connection = connection;
		}
	}
}
