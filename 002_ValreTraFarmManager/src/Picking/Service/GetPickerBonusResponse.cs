/*
 * Carries one PickerBonus per active picker, in the order the picker lookup returned them.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Entities;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickerBonusResponse : Response
    {
        public List<PickerBonus> Pickers { get; set; }
    }
}
