/*
 * Response holding the device list; the default constructor starts it empty, and the other stores
 * the caller's list as given.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Shell.Data;

namespace ValreTra.FarmManager.Shell.Service
{
	public class GetDevicesResponse : Response
	{
		public List<DeviceData> Devices { get; private set; }

		public GetDevicesResponse()
		{
			this.Devices = new List<DeviceData>();
		}

		public GetDevicesResponse(List<DeviceData> devices)
		{
			this.Devices = devices;
		}
	}
}
