using System.Printing;
using System.Windows;
using System.Windows.Documents;

namespace ValreTra.FarmManager.Printing
{
    /// <summary>
    /// Lays a flow document out on A4 pages, one column to a page.
    /// </summary>
    internal static class PageSetup
    {
        /// <summary>
        /// A4 in device-independent pixels (1/96 inch): 210 x 297 mm.
        /// </summary>
        public static readonly Size A4 = new Size(793.7, 1122.5);

        /// <summary>
        /// Sets A4 pages in the orientation; with keepOwnSize, a document that already has its page size keeps it. A
        /// document without page padding gets 50 around, as the documents here use.
        /// </summary>
        public static void Apply(FlowDocument document, PageOrientation orientation, bool keepOwnSize = false)
        {
            if (double.IsNaN(document.PagePadding.Left))
            {
                document.PagePadding = new Thickness(50);
            }

            if (!keepOwnSize || double.IsNaN(document.PageWidth) || double.IsNaN(document.PageHeight))
            {
                var landscape = orientation == PageOrientation.Landscape || orientation == PageOrientation.ReverseLandscape;
                document.PageWidth = landscape ? A4.Height : A4.Width;
                document.PageHeight = landscape ? A4.Width : A4.Height;
            }

            document.ColumnWidth = document.PageWidth - document.ColumnGap - document.PagePadding.Left - document.PagePadding.Right;
        }
    }
}
