/*
 * Creates a picker and queues an insert change that lists its columns for sync. The handler gives
 * the picker a new GUID, marks it active, ties it to the current user's farm and defaults its
 * start date before inserting it. The cached picker entry is dropped first, so later picker reads
 * go back to the database. The handler changes the picker object passed in the request, so the
 * caller sees the assigned GUID, farm and start date.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Caching;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Infrastructure;

namespace ValreTra.FarmManager.Picking.Service
{
		public class AddPickerRequestHandler : DatabaseRequestHandler<AddPickerRequest, AddPickerResponse>
		{
				private readonly IUserService userService;
				private readonly IChangeTracker changeTracker;
				private readonly ICache cache;

				public AddPickerRequestHandler(IDatabase database, IUserService userService, IChangeTracker changeTracker, ICache cache)
						: base(database) 
				{
						// The handler writes data, so it is marked not read-only.
						ReadOnly = false;
						this.userService = userService;
						this.changeTracker = changeTracker;
						this.cache = cache;
				}

				public override AddPickerResponse Handle(AddPickerRequest request)
				{
						// Clears the cached picker entry, so the next picker lookup goes back to
						// the database.
						cache.Remove("Picker");

						var picker = request.Picker;
						picker.Guid = Guid.NewGuid();
						picker.Active = true;
						picker.FarmGuid = userService.User.FarmGuid;

						// An unset start date (DateTime.MinValue, the default) becomes the current
						// local time.
						if (picker.StartDate == DateTime.MinValue)
						{
								picker.StartDate = DateTime.Now;
						}

						// request.Picker is the same object as picker, so the defaults set above
						// are what gets inserted.
						Database.Insert(request.Picker);

						var change = new Change();
						change.TableName = "Picker";
						change.ChangeType = ChangeType.Insert;
						change.Priority = ChangePriority.Normal;
						change.Changes["PKR_GUID"] = picker.Guid;
						change.Changes["PKR_FRM_GUID"] = picker.FarmGuid;
						change.Changes["PKR_ID"] = picker.Id;
						change.Changes["PKR_STICKER"] = picker.Sticker;
						change.Changes["PKR_NAME"] = picker.Forename;
						change.Changes["PKR_SURNAME"] = picker.Surname;
						change.Changes["PKR_START_DATE"] = picker.StartDate;
						change.Changes["PKR_ACTIVE"] = picker.Active;
						change.Changes["PKR_WKT_GUID"] = picker.WorkTypeGuid;
						change.Changes["PKR_TEAM"] = picker.Team;
						change.Changes["PKR_EMAIL"] = picker.Email;
						change.Changes["PKR_REFERENCE"] = picker.Reference;
						change.Changes["PKR_PPS_NUMBER"] = picker.PPSNumber;
						change.Changes["PKR_MACHINE_ENABLED"] = picker.MachineEnabled;
						change.Changes["PKR_EMAIL_PAYSLIP"] = picker.EmailPayslip;
						change.Changes["PKR_EMAIL_PIN"] = picker.EmailPin;

						// Language and nationality are added only when they hold text, so blank
						// values never appear in the change.
						if (!String.IsNullOrWhiteSpace(picker.Language))
						{
								change.Changes["PKR_LANGUAGE"] = picker.Language;
						}

						if (!String.IsNullOrWhiteSpace(picker.Nationality))
						{
								change.Changes["PKR_NATIONALITY"] = picker.Nationality;
						}

						changeTracker.Track(change);

						return new AddPickerResponse();
				}
		}

}
