/*
 * Request naming one stock take by its Guid, fixed at construction.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Stock.Service
{
	public class LoadStockTakeRequest : Request
	{
		public Guid Guid { get; private set; }

		public LoadStockTakeRequest(Guid guid)
		{
			this.Guid = guid;
		}
	}
}
