/*
 * Three messages to add, update or delete a house cycle, each carrying only the cycle's Guid.
 */
using System;

namespace ValreTra.FarmManager.Common.Messages
{
	public class AddHouseCycleRequest
	{
		public Guid Guid { get; set; }
	}

	public class UpdateHouseCycleRequest
	{
		public Guid Guid { get; set; }
	}

	public class DeleteHouseCycleRequest
	{
		public Guid Guid { get; set; }
	}
}
