/*
 * Lists pickers alongside the available work types, raises ReactivatePicker with no arguments, and
 * exposes a flag controlling whether barcode printing is shown.
 */
using System;

namespace ValreTra.FarmManager.Picking.Views
{
    using System.Collections.Generic;
    using ValreTra.FarmManager.Configuration.Data;
    using ValreTra.FarmManager.Picking.Data;
    using UI;

    public interface IPickersView : IView
    {
        void ShowPickers(List<PickerData> pickers, List<WorkTypeData> worktypes);
        event Action ReactivatePicker;
        bool ShowPrintBarcodes { get; set; }
    }
}
