/*
 * Concrete cycle view options, each of which supplies only a display label through GetName. The
 * weight-based options hold a WeightUnit fixed at construction and expose it through
 * IWeightViewOption, so callers can read the unit without parsing the label. The other options
 * return fixed text, except the two picking labels, which read the currency from FarmConfiguration
 * each time Name is read.
 */
using ValreTra.FarmManager.Shell.Data;
using System;

namespace ValreTra.FarmManager.Houses.Views
{
    /// <summary>
    /// Total yield weight in one unit; the label is the lower-case enum name, for example a
    /// Kg unit gives "Total kg".
    /// </summary>
    public class TotalWeight : CycleViewOption, IWeightViewOption
    {
         private readonly WeightUnit unit;

        public TotalWeight(WeightUnit unit)
        {
            this.unit = unit;
        }

        protected override string GetName()
        {
            return string.Format("Total {0}", unit.ToString().ToLower());
        }

        public WeightUnit WeightUnit
        {
            get
            {
                return unit;
            }
        }
    }

    /// <summary>
    /// Yield per metre of bed area; an Lb unit gives the label "lb/m".
    /// </summary>
    public class YieldPerMetre : CycleViewOption, IWeightViewOption
    {
        private readonly WeightUnit unit;

        public YieldPerMetre(WeightUnit unit)
        {
            this.unit = unit;
        }

        protected override string GetName()
        {
            return string.Format("{0}/m", unit.ToString().ToLower());
        }

        public WeightUnit WeightUnit
        {
            get
            {
                return unit;
            }
        }
    }

    /// <summary>
    /// Yield per tonne of compost; a Kg unit gives the label "kg/tonne".
    /// </summary>
    public class YieldPerTonne : CycleViewOption, IWeightViewOption
    {
        private readonly WeightUnit unit;

        public YieldPerTonne(WeightUnit unit)
        {
            this.unit = unit;
        }

        protected override string GetName()
        {
            return string.Format("{0}/tonne", unit.ToString().ToLower());
        }

        public WeightUnit WeightUnit
        {
            get
            {
                return unit;
            }
        }
    }
    /// <summary>
    /// Picking cost per weight unit. The unit name keeps its enum casing, unlike the lower-cased
    /// units in the options above, so an Lb unit ends the label with "/Lb".
    /// </summary>
    public class PickingPricePerWeight : CycleViewOption, IWeightViewOption
    {
        private readonly WeightUnit unit;

        public PickingPricePerWeight(WeightUnit unit)
        {
            this.unit = unit;
        }

        protected override string GetName()
        {
            return string.Format("Picking {0}/{1}", FarmConfiguration.Currency.ToCurrencyString(), unit);
        }

        public WeightUnit WeightUnit
        {
            get
            {
                return unit;
            }
        }
    }

    /// <summary>
    /// Sale value per weight unit; the label ends with the enum name as written, for example "Sale
    /// Value/Kg".
    /// </summary>
    public class SalePricePerWeight : CycleViewOption, IWeightViewOption
    {
        private readonly WeightUnit unit;

        public SalePricePerWeight(WeightUnit unit)
        {
            this.unit = unit;
        }

        protected override string GetName()
        {
            return string.Format("Sale Value/{0}", unit);
        }

        public WeightUnit WeightUnit
        {
            get
            {
                return unit;
            }
        }
    }

    /// <summary>
    /// Unlike the weight options, this option and the per-metre one below carry no unit; their
    /// labels are fixed.
    /// </summary>
    public class SalePricePerTonne: CycleViewOption
    {
        protected override string GetName()
        {
            return "Sale Value/tonne";
        }
    }
    public class SalePricePerMeter : CycleViewOption
    {
        protected override string GetName()
        {
            return "Sale Value/m";
        }
    } 

    /// <summary>
    /// The label follows the configured currency each time Name is read.
    /// </summary>
    public class PickingPrice : CycleViewOption
    {
        protected override string GetName()
        {
            return string.Format("Picking {0}", FarmConfiguration.Currency.ToCurrencyString());
        }
    }

    public class SalePrice : CycleViewOption
    {
        protected override string GetName()
        {
            return string.Format("Sale Value");
        }
    }
    public class YieldProductPercentage : CycleViewOption
    {
        protected override string GetName()
        {
            return "Product %";
        }
    }

    public class YieldPickerPercentage : CycleViewOption
    {
        protected override string GetName()
        {
            return "Picker %";
        }
    }

    public class YieldProductUnits : CycleViewOption
    {
        protected override string GetName()
        {
            return "Units";
        }
    }

    /// <summary>
    /// Declared without an access modifier, so it is internal; CycleViewOptions exposes it only as
    /// a CycleViewOption.
    /// </summary>
    class Products : CycleViewOption
    {
        protected override string GetName()
        {
            return "Products";
        }
    }

    /// <summary>
    /// Also internal; reached only through CycleViewOptions.ProductCategories.
    /// </summary>
    class ProductCategories : CycleViewOption
    {
        protected override string GetName()
        {
            return "Product Categories";
        }
    }
}
