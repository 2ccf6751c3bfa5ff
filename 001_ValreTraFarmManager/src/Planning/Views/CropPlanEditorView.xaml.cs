/*
 * Code-behind for the crop plan editor control; its constructor only loads the layout defined in
 * the matching XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValreTra.FarmManager.Planning.Views
{
    /// <summary>
    /// Interaction logic for CropPlanEditorView.xaml
    /// </summary>
    public partial class CropPlanEditorView : UserControl
    {
        public CropPlanEditorView()
        {
            InitializeComponent();
        }
    }
}
