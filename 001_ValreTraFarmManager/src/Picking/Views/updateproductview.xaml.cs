using System.Windows;
using System.Windows.Controls;

namespace ValreTra.FarmManager.Picking.Views {
	/// <summary>
	/// Interaction logic for UpdateProductView.xaml
	/// </summary>
	public partial class UpdateProductView : UserControl {
		/// <summary>
		/// Buttons named Cancel, Delete and Save bind by name to view-model methods.
		/// </summary>
		public UpdateProductView() {
			this.InitializeComponent();
		}
	}
}
