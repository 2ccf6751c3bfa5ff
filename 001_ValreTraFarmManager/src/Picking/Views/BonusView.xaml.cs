using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace ValreTra.FarmManager.Picking.Views
{
	public partial class BonusView
	{
		public BonusView()
		{
			// Markup only; all behaviour lives in BonusViewModel.
			InitializeComponent();
		}

		/// <summary>
		/// A picker's ticked or cleared box sends that picker's bonus for the chosen dates.
		/// </summary>
		private void ToggleBonus(object sender, System.Windows.RoutedEventArgs e)
		{
			if ((sender as System.Windows.FrameworkElement)?.DataContext is Entities.PickerBonus bonus)
				(DataContext as BonusViewModel)?.ToggleBonus(bonus);
		}

	}
}
