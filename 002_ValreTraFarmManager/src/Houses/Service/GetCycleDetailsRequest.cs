/*
 * Identifies a cycle and its house for a cycle-details request.
 */
using System;

using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Houses.Service
{
	public class GetCycleDetailsRequest : Request
	{
		public Guid CycleGuid { get; set; }
		public Guid HouseGuid { get; set; }
	} 
}
