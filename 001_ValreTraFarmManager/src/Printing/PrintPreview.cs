using System;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ValreTra.FarmManager.Printing
{
    /// <summary>
    /// A window showing a document page by page, with a button that prints it in the chosen orientation.
    /// </summary>
    public class PrintPreview : Window
    {
        private readonly FlowDocumentPageViewer viewer = new FlowDocumentPageViewer();
        private FlowDocument document;
        private PageOrientation orientation;

        public PrintPreview()
        {
            Title = "Print preview";
            Width = 1000;
            Height = 800;

            var print = new Button { Content = "Print", Padding = new Thickness(12, 2, 12, 2), Margin = new Thickness(4) };
            print.Click += (sender, args) => Print();
            var close = new Button { Content = "Close", Padding = new Thickness(12, 2, 12, 2), Margin = new Thickness(4) };
            close.Click += (sender, args) => Close();

            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            buttons.Children.Add(print);
            buttons.Children.Add(close);

            var panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Top);
            panel.Children.Add(buttons);
            panel.Children.Add(viewer);
            Content = panel;

            // The document is let go, so it can be shown again in another preview.
            Closed += (sender, args) => viewer.Document = null;
        }

        /// <summary>
        /// Shows the document; with sizeToPage its pages are laid out as A4 in the orientation, otherwise the
        /// document keeps its own page size.
        /// </summary>
        public void Show(FlowDocument document, PageOrientation orientation, bool sizeToPage)
        {
            this.document = document;
            this.orientation = orientation;
            PageSetup.Apply(document, orientation, !sizeToPage);

            var owner = Application.Current?.MainWindow;
            if (owner != null && owner != this && owner.IsVisible)
            {
                Owner = owner;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            viewer.Document = document;
            Show();
        }

        /// <summary>
        /// Asks for a printer, the orientation set, and prints the pages as shown.
        /// </summary>
        private void Print()
        {
            if (document == null)
            {
                return;
            }

            var dialog = new PrintDialog();
            dialog.PrintTicket.PageOrientation = orientation;
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            var paginator = ((IDocumentPaginatorSource)document).DocumentPaginator;
            paginator.PageSize = new Size(document.PageWidth, document.PageHeight);
            dialog.PrintDocument(paginator, Title);
        }
    }
}
