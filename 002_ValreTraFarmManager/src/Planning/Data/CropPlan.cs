/*
 * Describes a farm's named crop plan, with flags and a unit, and maps it to the CropPlan table.
 * Its day rows live in CropPlanDetail rows keyed by the plan's Guid, and Details carries them so
 * SaveCropPlanRequestHandler can save them one by one.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Planning.Data
{
    public class CropPlan
    {
        public Guid Guid { get; set; }

        public Guid FarmGuid { get; set; }

        public string Name { get; set; }

        public bool IsDefault { get; set; }

        public bool IsActive { get; set; }

        public bool IsWhites { get; set; }

        public bool IsChestnuts { get; set; }

        public PlanUnit Unit { get; set; }

        /// <summary>
        /// No column; when the list is null, the save handler writes no detail rows.
        /// </summary>
        [Ignore]
        public List<CropPlanDetail> Details { get; set; }
    }

    /// <summary>
    /// Maps CropPlan to its CRP_ columns; Details has no column.
    /// </summary>
    public class CropPlanMap : ClassMap<CropPlan>
    {
        public CropPlanMap()
        {
            Table("CropPlan");

            PrimaryKey(crp => crp.Guid, "CRP_GUID");
            Map(crp => crp.FarmGuid, "CRP_FRM_GUID");
            Map(crp => crp.Name, "CRP_NAME");
            Map(crp => crp.IsActive, "CRP_IS_ACTIVE");
            Map(crp => crp.IsDefault, "CRP_IS_DEFAULT");
            Map(crp => crp.IsWhites, "CRP_IS_WHITE");
            Map(crp => crp.IsChestnuts, "CRP_IS_CHESTNUT");
            Map(crp => crp.Unit, "CRP_UNIT");
        }
    }
}
