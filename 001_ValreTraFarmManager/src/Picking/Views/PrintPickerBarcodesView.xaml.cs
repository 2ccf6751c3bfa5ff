/*
 * Prints barcode cards for the pickers selected in the grid. Each selected picker becomes a
 * BarcodeCard whose data context is a dynamic object with the farm name, the picker's text and its
 * Guid. The cards are laid out three to a row in one table of a FlowDocument. The document is
 * shown in a print preview, and then the modal view model is closed.
 */
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Printing;
using System.Dynamic;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Interaction logic for PrintPickerBarcodesView.xaml
    /// </summary>
    public partial class PrintPickerBarcodesView : UserControl
    {
        public PrintPickerBarcodesView()
        {
            InitializeComponent();
        }

        private void DoPrint(object sender, RoutedEventArgs e)
        {
            var pickers = this.PickersGrid.SelectedItems;
            // With nothing selected, no document is built, no preview is shown and the modal stays
            // open.
            if (pickers == null || pickers.Count == 0)
            {
                return;
            }

            var doc = new FlowDocument();

            TableRowGroup rowGroup;
            CreatePage(doc, out rowGroup);
            var farmName = FarmConfiguration.Name;
            var row = new TableRow();
            rowGroup.Rows.Add(row);

            foreach (var pickerData in pickers.Cast<PickerData>())
            {
                // A new row starts once three cells are filled, so seven selected pickers give
                // rows of 3, 3 and 1.
                if (row.Cells.Count == 3)
                {
                    row = new TableRow();
                    rowGroup.Rows.Add(row);
                }

                dynamic bounds = new ExpandoObject();
                bounds.FarmName = farmName;
                bounds.PickerName = pickerData.ToString();
                bounds.QrText = pickerData.Guid;
                var card = new BarcodeCard();
                card.DataContext = bounds;
                var container = new BlockUIContainer(card);
                var paragraph1 = new Paragraph();
                // KeepTogether asks pagination not to split the card's paragraph across a page
                // break.
                paragraph1.KeepTogether = true;
                var figure1 = new Figure();
                figure1.Blocks.Add(container);
                paragraph1.Inlines.Add(figure1);

                var cell = new TableCell(paragraph1);
                row.Cells.Add(cell);
            }

            var previewer = new PrintPreview();
            previewer.Show(doc, PageOrientation.Portrait, false);

            // Closing only happens when the view's DataContext is this view model, so with any
            // other context the modal stays open after the preview.
            if (DataContext is PrintPickerBarcodesViewModel viewModel)
            {
                viewModel.Close();
            }
        }

        /// <summary>
        /// Adds one table with one row group to the document, so every row DoPrint creates lands in
        /// that single table.
        /// </summary>
        private static Table CreatePage(FlowDocument document, out TableRowGroup rowGroup)
        {
            var table = new Table();
            document.Blocks.Add(table);

            rowGroup = new TableRowGroup();
            table.RowGroups.Add(rowGroup);

            return table;
        }
    }
}
