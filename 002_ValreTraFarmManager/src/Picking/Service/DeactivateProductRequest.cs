/*
 * Carries the product to deactivate, kept out of XML serialization, and reports an upward sync
 * direction for the request.
 */
using System.Xml.Serialization;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Service
{
		public class DeactivateProductRequest : Request
		{
				[XmlIgnore]
				public ProductData Product { get; set; }

				public override SyncDirection? SyncDirection
				{
						get
						{
								return Sync.SyncDirection.Up;
						}
				}
		}
}
