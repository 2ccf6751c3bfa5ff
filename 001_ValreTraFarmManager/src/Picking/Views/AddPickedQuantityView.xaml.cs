using System.Windows.Controls;

namespace ValreTra.FarmManager.Picking.Views
{
	/// <summary>
	/// Interaction logic for AddPickedQuantityView.xaml
	/// </summary>
	public partial class AddPickedQuantityView : UserControl
	{
		/// <summary>
		/// By naming convention, the Add and Close buttons bind to the view model methods of the
		/// same name.
		/// </summary>
		public AddPickedQuantityView()
		{
			InitializeComponent();
		}
	}
}
