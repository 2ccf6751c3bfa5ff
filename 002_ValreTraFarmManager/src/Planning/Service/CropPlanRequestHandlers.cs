/*
 * Reads crop plans together with their detail lines. The list handler loads the active plans by
 * name and then runs one detail query per plan, ordered by day of crop. The single-plan handler
 * fetches one plan by Guid and attaches its details in whatever order the database returns them.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Planning.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Planning.Service {
	public class GetCropPlansRequest : Request {
	}	
	
	public class GetCropPlansResponse : Response {
	
		public List<CropPlan> Plans {
			get; set;
		}
	}
	
	public class GetCropPlansRequestHandler : DatabaseRequestHandler<GetCropPlansRequest, GetCropPlansResponse> {
	
		public GetCropPlansRequestHandler(IDatabase database) : base(database) {
		}
		
		public override GetCropPlansResponse Handle(GetCropPlansRequest request) {
			// The bound true limits the list to active plans, sorted by name.
			var plans = Database.Query<CropPlan>("SELECT * FROM CropPlan where CRP_IS_ACTIVE=? ORDER BY CRP_NAME ", true);
			
			foreach (var cropPlan in plans) {
				// Each plan's details are sorted by day of crop.
				var details = Database.Query<CropPlanDetail>("SELECT * FROM CropPlanDetail WHERE CPD_CRP_GUID=? order by CPD_DAY_OF_CROP", cropPlan.Guid);
				cropPlan.Details = details;
			}
			return new GetCropPlansResponse() { Plans = plans };
		}

	}
	
	public class GetCropPlanRequest : Request {
		public Guid Guid {
			get; private set;
		}
		
		public GetCropPlanRequest(Guid guid) {
			Guid = guid;
		}
		
		/// <summary>
		/// Returns no direction, where the adjust request returns Up.
		/// </summary>
		public override SyncDirection? SyncDirection {
			get { return null; }
		}
	}
	
	public class GetCropPlanResponse : Response {
		public CropPlan CropPlan {
			get; set;
		}
	}
	
	public class GetCropPlanRequestHandler : DatabaseRequestHandler<GetCropPlanRequest, GetCropPlanResponse> {
		public GetCropPlanRequestHandler(IDatabase database) : base(database) {
			// Marked read-only, which the list handler leaves unset.
			ReadOnly = true;
		}
		
		public override GetCropPlanResponse Handle(GetCropPlanRequest request) {
			var plan = Database.Get<CropPlan>(request.Guid);
			
			// There is no ORDER BY, so detail order depends on the database.
			var entryItems = Database.Query<CropPlanDetail>("SELECT * FROM CropPlanDetail where CPD_CRP_GUID=?", request.Guid);

			plan.Details = entryItems;
			
			return new GetCropPlanResponse() { CropPlan = plan };
		}
				
	}
		
	
}
