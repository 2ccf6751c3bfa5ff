/*
 * Carries the picked-pickers result: the sorted list of pickers with their picked flags, set once
 * by the constructor.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Entities;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickedPickersResponse : Response
    {
        public List<PickedPicker> Pickers { get; private set; }

        public GetPickedPickersResponse(List<PickedPicker> pickers)
        {
            this.Pickers = pickers;
        }
    }
}
