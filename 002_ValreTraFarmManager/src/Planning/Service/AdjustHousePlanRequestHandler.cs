using System;
using System.Linq;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Planning.Data;

namespace ValreTra.FarmManager.Planning.Service {
	public class AdjustHousePlanRequest : Request {
	
		public HouseCycleData HouseCycle {
			get; set;
		}
		
		public CropPlan CropPlan {
			get; set;
		}
	
		/// <summary>
		/// Either fill date may be null.
		/// </summary>
		public DateTime? OldFillDate {
			get; set;
		}

		public DateTime? NewFillDate {
			get; set;
		}		
	
	}
	
	public class AdjustHousePlanResponse : Response {
	}
	
	public class AdjustHousePlanRequestHandler : DatabaseRequestHandler<AdjustHousePlanRequest, AdjustHousePlanResponse> {
		public AdjustHousePlanRequestHandler(IDatabase database) : base(database) {
			// Writable, since adjusting a house plan changes stored data.
			ReadOnly = false;
		}
		
		public override AdjustHousePlanResponse Handle(AdjustHousePlanRequest request) {
			
			// Sorted by date in memory after the query, not in the SQL.
			var totals = Database.Query<HouseTotalData>("SELECT * FROM HouseTotal where htl_hcy_guid=?", request.HouseCycle.Guid).OrderBy(ht => ht.Date).ToList();
			
			throw new Exception("Not implemented");
		}
		
	}
}
