using System;

namespace ValreTra.FarmManager.Planning.Data
{
    /// <summary>
    /// Yield for one flush and day of crop, split by white and chestnut grade.
    /// </summary>
    public class CropPlanDetail
    {
        public Guid Guid { get; set; }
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
}
