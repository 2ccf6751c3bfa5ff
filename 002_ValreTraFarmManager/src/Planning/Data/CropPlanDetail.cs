/*
 * One row of a crop plan, holding an overall yield and per-grade yields for white and chestnut for
 * one day of the crop and one flush, mapped to CropPlanDetail columns. Rows point to their plan
 * through CropPlanGuid, which SaveCropPlanRequestHandler fills from the plan's Guid when it
 * inserts a new row.
 */
using System;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Planning.Data
{
    public class CropPlanDetail
    {
        public Guid Guid { get; set; }
        /// <summary>
        /// The save handler sets this only on insert; an update writes whatever value the object
        /// already carries.
        /// </summary>
        public Guid CropPlanGuid { get; set; }

        public int DayOfCrop { get; set; }

        public int Flush { get; set; }

        public decimal Yield { get; set; }

        public decimal WhiteCups { get; set; }

        public decimal WhiteButtons { get; set; }

        public decimal WhiteFlats { get; set; }

        public decimal WhiteGrade2 { get; set; }

        public decimal ChestnutCups { get; set; }

        public decimal ChestnutButtons { get; set; }

        public decimal ChestnutFlats { get; set; }

        public decimal ChestnutGrade2 { get; set; }
    }

    /// <summary>
    /// Maps CropPlanDetail to its CPD_ columns; details are read by their plan's Guid.
    /// </summary>
    public class CropPlanDetailMap : ClassMap<CropPlanDetail>
    {
        public CropPlanDetailMap()
        {
            Table("CropPlanDetail");

            PrimaryKey(cpd => cpd.Guid, "CPD_GUID");
            Map(cpd => cpd.CropPlanGuid, "CPD_CRP_GUID").Indexed();
            Map(cpd => cpd.Flush, "CPD_FLUSH");
            Map(cpd => cpd.DayOfCrop, "CPD_DAY_OF_CROP");
            Map(cpd => cpd.Yield, "CPD_YIELD");
            // The grade columns carry a CPD_YIELD_ prefix that the properties drop; the save
            // handler's change records use these same column names.
            Map(cpd => cpd.WhiteCups, "CPD_YIELD_WHITE_CUPS");
            Map(cpd => cpd.WhiteButtons, "CPD_YIELD_WHITE_BUTTONS");
            Map(cpd => cpd.WhiteFlats, "CPD_YIELD_WHITE_FLATS");
            Map(cpd => cpd.WhiteGrade2, "CPD_YIELD_WHITE_GRADE2");
            Map(cpd => cpd.ChestnutCups, "CPD_YIELD_CHESTNUT_CUPS");
            Map(cpd => cpd.ChestnutButtons, "CPD_YIELD_CHESTNUT_BUTTONS");
            Map(cpd => cpd.ChestnutFlats, "CPD_YIELD_CHESTNUT_FLATS");
            Map(cpd => cpd.ChestnutGrade2, "CPD_YIELD_CHESTNUT_GRADE2");
        }
    }
}
