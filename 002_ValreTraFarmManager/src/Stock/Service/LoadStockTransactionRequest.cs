/*
 * Request naming one stock transaction by its Guid, fixed at construction.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Stock.Service
{
	public class LoadStockTransactionRequest : Request
	{
		public Guid Guid { get; private set; }

		public LoadStockTransactionRequest(Guid guid)
		{
			this.Guid = guid;
		}
	}
}
