/*
 * Defines a family of cycle display options and a static set of shared instances of them. Each
 * option's label comes only from its subclass's GetName, which the Name property calls on every
 * read, so a label that reads configuration reflects it at read time. The static constructor
 * builds one instance of each option type and the Options list. That list is fixed when the static
 * constructor first runs, so a later change to FarmConfiguration.WeightUnit does not change which
 * total-weight option it holds.
 */
using ValreTra.FarmManager.Shell.Data;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Houses.Views
{
    public abstract class CycleViewOption
    {
        /// <summary>
        /// Subclasses return the display label here; the base class has no other state.
        /// </summary>
        protected abstract string GetName();

        /// <summary>
        /// Recomputed on every read rather than cached.
        /// </summary>
        public string Name
        {
            get
            {
                return GetName();
            }
        }
    }

    public static class CycleViewOptions
    {
        public static CycleViewOption YieldLb { get; private set; }
        public static CycleViewOption YieldKg { get; private set; }
        public static CycleViewOption YieldLbPerMeter { get; private set; }
        public static CycleViewOption YieldKgPerMeter { get; private set; }
        public static CycleViewOption YieldLbPerTonne { get; private set; }
        public static CycleViewOption YieldKgPerTonne { get; private set; }
        public static CycleViewOption YieldPercentage { get; private set; }
        public static CycleViewOption YieldPickerPercentage { get; private set; }
        public static CycleViewOption PickedPricePerWeightLb { get; private set; }
        public static CycleViewOption PickedPricePerWeightKg { get; private set; }
        public static CycleViewOption SalePricePerWeightLb { get; private set; }
        public static CycleViewOption SalePricePerWeightKg { get; private set; }
        public static CycleViewOption PickedPrice { get; private set; }
        public static CycleViewOption SalePrice { get; private set; }
        public static CycleViewOption SalePricePerTonne { get; private set; }
        public static CycleViewOption SalePricePerMeter { get; private set; }
        /// <summary>
        /// Holds only four of the options below; the rest are reachable only through their own
        /// properties.
        /// </summary>
        public static List<CycleViewOption> Options { get; private set; }
        public static CycleViewOption Products { get; private set; }

        public static CycleViewOption ProductCategories { get; private set; }
        public static CycleViewOption YieldProductUnits { get; private set; }

        /// <summary>
        /// Runs once, before the first use of any member of this class, so every property below is
        /// set by then and keeps the same instance afterwards.
        /// </summary>
        static CycleViewOptions()
        {
            YieldLb = new TotalWeight (WeightUnit.Lb);
            YieldKg = new TotalWeight(WeightUnit.Kg);
            YieldLbPerMeter = new YieldPerMetre(WeightUnit.Lb);
            YieldKgPerMeter = new YieldPerMetre(WeightUnit.Kg);
            YieldLbPerTonne = new YieldPerTonne(WeightUnit.Lb);
            YieldKgPerTonne = new YieldPerTonne(WeightUnit.Kg);
            YieldPercentage = new YieldProductPercentage();
            YieldPickerPercentage = new YieldPickerPercentage();
            PickedPricePerWeightLb = new PickingPricePerWeight(WeightUnit.Lb);
            PickedPricePerWeightKg = new PickingPricePerWeight(WeightUnit.Kg);
            SalePricePerWeightLb = new SalePricePerWeight(WeightUnit.Lb);
            SalePricePerWeightKg = new SalePricePerWeight(WeightUnit.Kg);
            PickedPrice = new PickingPrice();
            SalePrice = new SalePrice();
            YieldProductUnits = new YieldProductUnits();
            SalePricePerMeter = new SalePricePerMeter();
            SalePricePerTonne = new SalePricePerTonne();
            Products = new Products();
            ProductCategories = new ProductCategories();
            // Only one total-weight entry is listed: YieldLb when the farm unit is Lb, otherwise
            // YieldKg, so any unit other than Lb falls to kilograms.
            Options = new List<CycleViewOption>()
            {
                FarmConfiguration.WeightUnit == WeightUnit.Lb ? YieldLb : YieldKg,
                YieldPercentage,
                YieldPickerPercentage,
                YieldProductUnits
            };
        }
    }
}
