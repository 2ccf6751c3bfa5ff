/*
 * Clears a product's active flag, updates its row and queues a normal-priority update change
 * carrying the product key and the flag.
 */
using System;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Caching;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Picking.Service
{
		public class DeactivateProductRequestHandler : DatabaseRequestHandler<DeactivateProductRequest, DeactivateProductResponse>
		{
				private readonly IChangeTracker changeTracker;

				public DeactivateProductRequestHandler(IDatabase database, IChangeTracker changeTracker)
						: base(database) 
				{
						// Marked not read-only because the handler writes.
						ReadOnly = false;
						this.changeTracker = changeTracker;
				}

				public override DeactivateProductResponse Handle(DeactivateProductRequest request)
				{
						// A null product makes the next line throw; a product that is already
						// inactive is still written and tracked again.
						var product = request.Product;
						product.Active = false;

						Database.Update(product);

						var change = new Change();
						change.TableName = "Product";
						change.ChangeType = ChangeType.Update;
						change.Priority = ChangePriority.Normal;
						change.Changes["PRD_GUID"] = product.Guid;
						change.Changes["PRD_ACTIVE"] = product.Active;
						changeTracker.Track(change);

						return new DeactivateProductResponse();
				}
		}
}
