/*
 * Carries two settable lists, of SupplierData and HouseData, with no logic of its own.
 */
using ValreTra.FarmManager.Houses.Data;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Houses.Entities
{
    public class CycleFilterStats
    {
        public List<SupplierData> UsedComposters { get; set; }

        public List<HouseData> Houses { get; set; }
    }
}
