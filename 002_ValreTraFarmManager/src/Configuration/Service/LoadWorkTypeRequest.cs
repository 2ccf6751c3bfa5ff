/*
 * Immutable request that names one work type by Guid, so it can be loaded together with its breaks
 * and bonuses.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Configuration.Service
{
    public class LoadWorkTypeRequest : Request
	{
		private readonly Guid guid;

		public LoadWorkTypeRequest(Guid guid)
		{
			this.guid = guid;
		}

		public Guid Guid
		{
			get { return guid; }
		}
	}
}
