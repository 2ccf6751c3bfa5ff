/*
 * Code-behind for the forecast view: it loads the XAML layout, and whenever a grid finishes
 * loading data it expands all of that grid's groups.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace ValreTra.FarmManager.Planning.Views
{
    /// <summary>
    /// Interaction logic for ForecastView.xaml
    /// </summary>
    public partial class ForecastView : UserControl
    {
        public ForecastView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sender must be a RadGridView; any other sender makes the cast throw
        /// InvalidCastException.
        /// </summary>
        private void GridViewDataControl_OnDataLoaded(object sender, EventArgs e)
        {
            ((RadGridView)sender).ExpandAllGroups();
        }
    }
}
