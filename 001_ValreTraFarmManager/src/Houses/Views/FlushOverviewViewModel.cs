/*
 * Holds the data for the flush overview: the lists of houses and suppliers plus optional filters
 * on flush number and on start and end date ranges. These properties do not raise change
 * notifications, so the view reads whatever values are set before binding.
 */
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.UI;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace ValreTra.FarmManager.Houses.Views
{
    public class FlushOverviewViewModel : ViewModelBase
    {
        public List<HouseData> Houses { get; set; }
        public List<SupplierData> Suppliers { get; set; }
        /// <summary>
        /// Null means no flush filter is applied.
        /// </summary>
        public int? FlushFilter { get; set; }
        public DateTime? StartDateFrom { get; set; }
        public DateTime? StartDateTo { get; set; }
        public DateTime? EndDateFrom { get; set; }
        public DateTime? EndDateTo { get; set; }
    }
}
