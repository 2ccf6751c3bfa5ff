/*
 * Provides one shared instance of each option for the picked-quantities views, in two groups: five
 * quantity measures in Options and two product groupings in ProductOptions. A static constructor
 * builds every instance once and puts those same objects both in the named properties and in the
 * two lists. Each private subclass only overrides GetName to supply its label. The weight option's
 * label comes from the farm configuration's weight unit, not from a fixed string.
 */
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Views
{
    public static class PickedQuantitiesViewOptions
    {
        public static ViewOption PickedUnits { get; private set; }
        public static ViewOption PickedCrates { get; private set; }
        public static ViewOption PickedPercentagePicker { get; private set; }
        public static ViewOption PickedPercentageProduct { get; private set; }
        public static ViewOption PickedWeight { get; private set; }

        public static ViewOption Products { get; private set; }
        public static ViewOption ProductCategories { get; private set; }

        public static List<ViewOption> Options { get; private set; }
        public static List<ViewOption> ProductOptions { get; private set; }


        /// <summary>
        /// Runs once, before any member is first used. The lists hold references to the very
        /// objects the properties expose, so an item taken from Options is the same object as, for
        /// example, PickedUnits.
        /// </summary>
        static PickedQuantitiesViewOptions()
        {
            PickedUnits = new Units();
            PickedCrates = new Crates();
            PickedPercentagePicker = new PercentagePicker();
            PickedPercentageProduct = new PercentageProduct();
            PickedWeight = new Weight();


            // The order written here is the order of Options: units, crates, percentage of picker
            // yield, percentage of product yield, then weight.
            Options = new List<ViewOption>() { PickedUnits, PickedCrates, PickedPercentagePicker, PickedPercentageProduct, PickedWeight };

            Products = new Product();
            ProductCategories = new Category();

            // Products comes before ProductCategories in this list.
            ProductOptions = new List<ViewOption> { Products, ProductCategories };

        }

        private class Units : ViewOption
        {
            protected override string GetName()
            {
                return "Units";
            }
        }


        private class Crates : ViewOption
        {
            protected override string GetName()
            {
                return "Crates";
            }
        }

        private class Weight : ViewOption
        {
            protected override string GetName()
            {
                // The label is whatever ToString gives for the configured weight unit when GetName
                // runs.
                return FarmManager.FarmConfiguration.WeightUnit.ToString();
            }
        }

        private class PercentagePicker : ViewOption
        {
            protected override string GetName()
            {
                return "% of picker yield";
            }
        }

        private class PercentageProduct : ViewOption
        {
            protected override string GetName()
            {
                return "% of product yield";
            }
        }

        private class Product : ViewOption
        {
            protected override string GetName()
            {
                return "Products";
            }

        }

        private class Category : ViewOption
        {
            protected override string GetName()
            {
                return "Product Categories";
            }
        }

    }
}
