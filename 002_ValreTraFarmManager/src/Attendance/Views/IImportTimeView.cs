/*
 * Import view contract: it raises Import with a date and picker–integer pairs, and shows either
 * such pairs or a picker list.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Attendance.Views
{
    public interface IImportTimeView : IView
    {
        event Action<DateTime, List<Tuple<PickerData, int>>> Import;
        void Show(List<Tuple<PickerData, int>> data);
        void Show(List<PickerData> pickers);
    }
}
