/*
 * Sets a product's active flag, updates its row, and queues a normal-priority update change
 * holding the product key and the new flag. A null product, or one already active, yields an empty
 * response with nothing written or tracked.
 */
using System;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Caching;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Picking.Service
{
		public class ActivateProductRequestHandler : DatabaseRequestHandler<ActivateProductRequest, ActivateProductResponse>
		{
				private readonly IChangeTracker changeTracker;

				public ActivateProductRequestHandler(IDatabase database, IChangeTracker changeTracker)
						: base(database) 
				{
						this.changeTracker = changeTracker;
				}

				public override ActivateProductResponse Handle(ActivateProductRequest request)
				{
						var product = request.Product;

						// This guard makes the handler idempotent: calling it twice writes and
						// tracks only once.
						if (product == null || product.Active) return new ActivateProductResponse();

						product.Active = true;
						Database.Update(product);

						// Only the key and the flag go into the change, so other product fields
						// edited on the object are not carried by it.
						var change = new Change();
						change.ChangeType = ChangeType.Update;
						change.Priority = ChangePriority.Normal;
						change.TableName = "Product";
						change.Changes["PRD_GUID"] = product.Guid;
						change.Changes["PRD_ACTIVE"] = product.Active;
						changeTracker.Track(change);

						return new ActivateProductResponse();
				}
		}

}
