/*
 * FilterCycles carries cycle-list criteria. CycleHomeController reloads from the service when
 * CurrentCycles, the date flags or the dates change, and applies SelectedHouses and
 * SelectedComposters in memory. SearchOptions holds a similar set of search values.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Houses.Data;

namespace ValreTra.FarmManager.Houses.Views
{
    public class FilterCycles
    {
        public bool CurrentCycles { get; set; }

        public bool DateSearch { get; set; }
        public bool FillDateSearch { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }

        public List<HouseData> SelectedHouses { get; set; }
        public List<SupplierData> SelectedComposters { get; set; }
    }

    public class SearchOptions
    {
        public bool DateSearch { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public List<HouseData> Houses { get; set; }
        public List<SupplierData> CompostSuppliers { get; set; }
    }
}
