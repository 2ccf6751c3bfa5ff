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

	}
}
