using System;
using System.Collections.Generic;
using System.IO;
using System.Printing;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ValreTra.FarmManager.Infrastructure;

namespace ValreTra.FarmManager.Printing
{
    /// <summary>
    /// Saves printed documents as PDF files, each page drawn as a picture of the printed page.
    /// </summary>
    public static class Exporter
    {
        /// <summary>
        /// Resolution of the page pictures, in dots per inch.
        /// </summary>
        private const double Dpi = 150;

        /// <summary>
        /// Lays the document out on A4 pages in the orientation and saves it as a PDF file where the user chooses.
        /// </summary>
        public static void Export(FlowDocument document, PageOrientation orientation)
        {
            PageSetup.Apply(document, orientation);

            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "PDF document (*.pdf)|*.pdf",
                DefaultExt = ".pdf",
                AddExtension = true
            };
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            if (!ExportToPdf(document, orientation, dialog.FileName, null))
            {
                MessageBox.Show("The document could not be saved to " + dialog.FileName + ".", "Export", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Saves the document as a PDF file at path, opened only with the password when one is given. A document
        /// without a page size is laid out on A4 in the orientation. Returns false when the file could not be written.
        /// </summary>
        public static bool ExportToPdf(FlowDocument document, PageOrientation orientation, string path, string password)
        {
            try
            {
                PageSetup.Apply(document, orientation, true);

                var pdf = new PdfFile();
                var paginator = ((IDocumentPaginatorSource)document).DocumentPaginator;
                paginator.PageSize = new Size(document.PageWidth, document.PageHeight);
                paginator.ComputePageCount();
                for (var i = 0; i < paginator.PageCount; i++)
                {
                    using (var page = paginator.GetPage(i))
                    {
                        var size = page.Size;
                        var pixelWidth = (int)Math.Ceiling(size.Width * Dpi / 96);
                        var pixelHeight = (int)Math.Ceiling(size.Height * Dpi / 96);
                        var bitmap = new RenderTargetBitmap(pixelWidth, pixelHeight, Dpi, Dpi, PixelFormats.Pbgra32);
                        bitmap.Render(page.Visual);
                        pdf.AddPage(size.Width * 72 / 96, size.Height * 72 / 96, pixelWidth, pixelHeight, OnWhite(bitmap));
                    }
                }

                using (var file = File.Create(path))
                {
                    pdf.Save(file, password);
                }

                return true;
            }
            catch (Exception ex)
            {
                LogManager.Get(typeof(Exporter)).Error(ex, new Dictionary<string, string> { { "Type", nameof(Exporter) } });
                return false;
            }
        }

        /// <summary>
        /// The picture's pixels as RGB on a white page (the rendered page is transparent where nothing is drawn).
        /// </summary>
        private static byte[] OnWhite(BitmapSource bitmap)
        {
            var width = bitmap.PixelWidth;
            var height = bitmap.PixelHeight;
            var bgra = new byte[width * height * 4];
            bitmap.CopyPixels(bgra, width * 4, 0);

            // The pixels are premultiplied by their alpha, so over white each colour gains what the alpha leaves.
            var rgb = new byte[width * height * 3];
            for (int p = 0, q = 0; p < bgra.Length; p += 4, q += 3)
            {
                var white = 255 - bgra[p + 3];
                rgb[q] = (byte)Math.Min(255, bgra[p + 2] + white);
                rgb[q + 1] = (byte)Math.Min(255, bgra[p + 1] + white);
                rgb[q + 2] = (byte)Math.Min(255, bgra[p] + white);
            }

            return rgb;
        }
    }
}
