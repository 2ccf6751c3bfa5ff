/*
 * Answers a contact lookup by loading the full contact list, picking the one whose Guid matches,
 * and adding the active product list for the caller.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using System.Linq;

namespace ValreTra.FarmManager.Stock.Service
{
	public class LoadContactRequestHandler : DatabaseRequestHandler<LoadContactRequest,LoadContactResponse>
	{
		public LoadContactRequestHandler(IDatabase database)
			: base(database)
		{
			// The handler only reads data, so it sets the base class's ReadOnly flag.
			ReadOnly = true;
		}

		public override LoadContactResponse Handle(LoadContactRequest request)
		{
			// Loads every contact and filters in memory; when no Guid matches, FirstOrDefault
			// yields null and the response's Contact is null.
			var contact = Execute<GetContactsRequest, GetContactsResponse>(new GetContactsRequest()).Contacts.FirstOrDefault(c => c.Guid == request.Guid);

			var products = Execute<Picking.Service.GetProductsRequest, Picking.Service.GetProductsResponse>(new Picking.Service.GetProductsRequest() { ActiveOnly = true });

			return new LoadContactResponse() { Contact = contact, Products = products.Products };
		}
	}
}
