/*
 * Maps WorkTypeData onto the WorkType table, with WKT_GUID as primary key and one column per
 * stored property.
 */
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Configuration.Data
{
	public class WorkTypeTypeDataMap : ClassMap<WorkTypeData>
	{
		public WorkTypeTypeDataMap()
		{
			this.Table("WorkType");
			this.PrimaryKey(w => w.Guid, "WKT_GUID");
			this.Map(w => w.FarmGuid, "WKT_FRM_GUID");
			this.Map(w => w.Name, "WKT_NAME");
			this.Map(w => w.Type, "WKT_TYPE");
			this.Map(w => w.HourRate, "WKT_HOUR_RATE");
			this.Map(w => w.SalaryRate, "WKT_SALARY_RATE");
			this.Map(w => w.HasOvertime, "WKT_HAS_OVERTIME");
			this.Map(w => w.OvertimeStartHours, "WKT_OVERTIME_START_HOURS");
			this.Map(w => w.OvertimeRateFactor, "WKT_OVERTIME_RATE_FACTOR");
			this.Map(w => w.NonPickingWorktypeGuid, "WKT_NONPICKING_WKT_GUID");
			this.Map(w => w.TargetPickingWeight, "WKT_PICKING_TARGET_WEIGHT");
            this.Map(w => w.TargetPickingWeightPerHour, "WKT_PICKING_TARGET_WEIGHT_RATE");
            // PaidBreaks is stored as its raw text. IsPaidBreaks and NonPickingWorktype have no
            // column here.
            this.Map(w => w.PaidBreaks, "WKT_PAID_BREAKS");
		}
	}
}
