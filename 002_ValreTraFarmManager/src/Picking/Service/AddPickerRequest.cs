/*
 * Holds the new picker for the add handler, kept out of XML serialization, and reports an upward
 * sync direction.
 */
using System.Xml.Serialization;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Service
{
		public class AddPickerRequest : Request
		{
				[XmlIgnore]
				public PickerData Picker { get; set; }

				public override SyncDirection? SyncDirection
				{
						get
						{
								return Sync.SyncDirection.Up;
						}
				}
		}

}
