/*
 * Adds a product: it assigns a new GUID, the current user's farm and an active flag, then inserts
 * the product together with an audit record built by the base class. Insert changes are queued for
 * both rows. Cached product, audit, contact and contact-product entries are removed afterwards, so
 * later reads see the new rows.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Caching;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Picking.Service
{
		public class AddProductRequestHandler : ProductRequestHandlerBase<AddProductRequest, AddProductResponse>
		{
				private readonly IUserService userService;
				private readonly IChangeTracker changeTracker;
				private readonly ICache cache;

				public AddProductRequestHandler(IDatabase database, IUserService userService, IChangeTracker changeTracker, ICache cache)
						: base(database) 
				{
						this.userService = userService;
						this.changeTracker = changeTracker;
						this.cache = cache;
				}

				public override AddProductResponse Handle(AddProductRequest request)
				{
						var product = request.Product;
						product.Guid = Guid.NewGuid();
						product.FarmGuid = userService.User.FarmGuid;
						product.Active = true;

						Database.Insert(product);
						// The audit is built only after the GUID, farm and flag are set above, so
						// it sees those values.
						var audit = BuildAudit(product);
						Database.Insert(audit);

						changeTracker.Track(BuildInsertChange(product));
						changeTracker.Track(BuildInsertAuditChange(audit));

						cache.Remove("Product");
						cache.Remove("ProductAudit");
						cache.Remove("Contact");
						cache.Remove("ContactProduct");

						return new AddProductResponse();
				}
		}
}
