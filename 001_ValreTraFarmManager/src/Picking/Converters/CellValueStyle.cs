/*
 * Chooses one of three configurable styles for a grid cell by comparing a PickingRate's value per
 * hour with its target value per hour. A zero target, or an item that is not a PickingRate, gets
 * NoTargetStyle.
 */
using System.Windows;
using System.Windows.Controls;
using ValreTra.FarmManager.Picking.Entities;

namespace ValreTra.FarmManager.Picking.Converters
{
    public class CellValueStyle : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is PickingRate)
            {
                PickingRate rate = (PickingRate)item;
                if (rate.TargetValuePerHour == 0d)
                {
                    return this.NoTargetStyle;
                }
                else
                {
                    // Meeting the target counts as on target: a value of 120 against a target of
                    // 120 gets OnTargetStyle, and 119.9 gets BelowTargetStyle.
                    if (rate.ValuePerHour >= rate.TargetValuePerHour)
                    {
                        return this.OnTargetStyle;
                    }
                    else
                    {
                        return this.BelowTargetStyle;
                    }
                    
                }

            }
            return this.NoTargetStyle;


        }

        public Style OnTargetStyle { get; set; }

        public Style BelowTargetStyle { get; set; }

        public Style NoTargetStyle { get; set; }
    }
}
