/*
 * Request naming one contact by its Guid; the Guid is fixed at construction and read by the
 * handler to pick the contact.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Service
{
	public class LoadContactRequest : Request
	{
		public Guid Guid { get; private set; }

		public LoadContactRequest(Guid guid)
		{
			this.Guid = guid;
		}
	}
}
