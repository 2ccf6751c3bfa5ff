namespace ValreTra.FarmManager.Stock.Views
{
    /// <summary>
    /// Interaction logic for BackdatePricesView.xaml
    /// </summary>
    public partial class BackdatePricesView
    {
        /// <summary>
        /// Loads the XAML layout holding the Save and Cancel buttons.
        /// </summary>
        public BackdatePricesView()
        {
            InitializeComponent();
        }
    }
}
