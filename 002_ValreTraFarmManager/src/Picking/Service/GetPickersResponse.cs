/*
 * Returns the filtered pickers, with their names filled in, and the full work type list used to
 * fill their work type fields.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickersResponse : Response
    {
        public List<PickerData> Pickers { get; set; }

        public List<WorkTypeData> WorkTypes { get; set; }
    }
}
