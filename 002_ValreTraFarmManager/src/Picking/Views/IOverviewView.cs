/*
 * Round-trips a selection: SetDate pushes a date, product option and show-value flag, and
 * DateSelected returns the same three values. Show takes string data.
 */
using ValreTra.FarmManager.Shell;
using System;

namespace ValreTra.FarmManager.Picking.Views
{
    public interface IOverviewView: UI.IView
    {
        void Display();
        void SetDate(DateTime date, ProductViewOption option, bool showValue);
        bool CanShowValue { get; set; }
        void Show(string data);

        Action<DateTime, ProductViewOption, bool> DateSelected { get; set; }
    }
}
