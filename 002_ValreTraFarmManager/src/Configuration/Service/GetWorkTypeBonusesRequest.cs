/*
 * Names the work type whose bonuses are wanted. The Guid is set once, in the constructor.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using System;

namespace ValreTra.FarmManager.Configuration.Service
{
    public class GetWorkTypeBonusesRequest : Request
    {
        public Guid Guid { get; private set; }

        public GetWorkTypeBonusesRequest(Guid workType)
        {
			Guid = workType;
        }
    }
}
