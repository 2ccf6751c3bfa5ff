/*
 * Cycle detail view contract. Supplier lists are write-only properties. Update and delete go
 * through assignable delegates. Show and SetCycleTypes supply the details and type names.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Houses.Views
{
    public interface ICycleView : IView
    {
        List<SupplierData> CasingSuppliers { set; }

        List<SupplierData> CompostSuppliers { set; }

        void ShowCycleDetails(HouseCycleDetails cycleDetails);

        Action<HouseCycleData> DoCycleUpdate { get; set; }

        Action<HouseCycleData> DeleteCycle { get; set; }

        void SetCycleTypes(List<string> types);
    }
}
