/*
 * Bonus screen: Display opens it, ShowDates raises two dates, UpdateBonus sends one bonus together
 * with two dates, and Show renders a bonus list.
 */
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Views
{
    public interface IBonusView: IView
    {
        void Display();
        event Action<DateTime,DateTime> ShowDates;
        event Action<PickerBonus,DateTime,DateTime> UpdateBonus;
        void Show(List<PickerBonus> bonus);
    }
}
