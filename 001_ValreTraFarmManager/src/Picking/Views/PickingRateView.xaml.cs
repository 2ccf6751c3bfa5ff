/*
 * Code-behind that opens the chart settings popup and prints a chart. Printing exports the chosen
 * chart wrapper to a PNG in memory, loads it into an Image, wraps that in a FlowDocument and shows
 * it in a landscape print preview.
 */
namespace ValreTra.FarmManager.Picking.Views
{
    using System.Printing;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media.Imaging;

    using Telerik.Windows.Controls;
    using Telerik.Windows.Media.Imaging;

    /// <summary>
    /// Interaction logic for PickingRateView.xaml
    /// </summary>
    public partial class PickingRateView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PickingRateView"/> class.
        /// </summary>
        public PickingRateView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Opens the Everyone chart's options under its button.
        /// </summary>
        private void ResultsChartSettings_OnClick(object sender, RoutedEventArgs e)
        {
            this.ResultsChartSettingsPopup.IsOpen = true;
        }

        private void PrintChart_OnClick(object sender, RoutedEventArgs e)
        {
            BlockUIContainer blk = null;
            FlowDocument fd;
            var preview = new FarmManager.Printing.PrintPreview();
            // The third tab (index 2) prints ChartWrapper. Every other tab prints
            // EveryoneChartWrapper.
            if (this.TabControl.SelectedIndex == 2)
            {
                blk = new BlockUIContainer(GetImage(this.ChartWrapper));

                fd = new FlowDocument(blk);

                preview.Show(fd, PageOrientation.Landscape, false);
            }
            else
            {
                blk = new BlockUIContainer(GetImage(this.EveryoneChartWrapper));

                fd = new FlowDocument(blk);

                preview.Show(fd, PageOrientation.Landscape, false);
            }
        }

        /// <summary>
        /// The get image.
        /// </summary>
        /// <param name="chart">
        /// The chart.
        /// </param>
        /// <returns>
        /// The <see cref="UIElement"/>.
        /// </returns>
        public static UIElement GetImage(FrameworkElement chart)
        {
            using (var stream = new System.IO.MemoryStream())
            {
                chart.ExportToImage(stream, new PngBitmapEncoder());
                // Rewinds the stream so the bitmap reads the PNG from its first byte instead of
                // the end left by the export.
                stream.Position = 0;
                
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad makes the bitmap decode fully during EndInit, so the returned Image stays
                // usable after the using block disposes the stream.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                return new System.Windows.Controls.Image { Source = image };
            }
        }
    }
}
