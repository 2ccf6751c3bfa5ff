using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace ValreTra.FarmManager.Printing
{
    /// <summary>
    /// Pages a flow document at the definition's page size and, with RepeatTableHeaders, draws a table's first row again
    /// at the top of each page the table runs on to.
    /// </summary>
    public class PimpedPaginator : DocumentPaginator
    {
        /// <summary>
        /// How the pages are made.
        /// </summary>
        public class Definition
        {
            /// <summary>
            /// Size of the printed page, in device-independent pixels (1/96 inch); A4 unless set.
            /// </summary>
            public Size PageSize { get; set; } = PageSetup.A4;

            /// <summary>
            /// Repeat the first row of a table (its header) on each further page of the table.
            /// </summary>
            public bool RepeatTableHeaders { get; set; }
        }

        private readonly FlowDocument document;
        private readonly Definition definition;
        private readonly DynamicDocumentPaginator paginator;
        /// <summary>
        /// The tables whose header is repeated.
        /// </summary>
        private readonly HashSet<Table> headers = new HashSet<Table>();

        /// <summary>
        /// Room kept free at the top of every page for a repeated header: the tallest header row of the document.
        /// </summary>
        private double headerRoom;

        public PimpedPaginator(FlowDocument document, Definition definition)
        {
            this.document = document;
            this.definition = definition;
            paginator = (DynamicDocumentPaginator)((IDocumentPaginatorSource)document).DocumentPaginator;

            if (double.IsNaN(document.PagePadding.Top))
            {
                document.PagePadding = new Thickness(50);
            }

            if (definition.RepeatTableHeaders)
            {
                foreach (var table in Tables(document))
                {
                    headers.Add(table);
                    headerRoom = Math.Max(headerRoom, RenderHeader(table).Height);
                }
            }

            SetInnerPageSize();
        }

        public override bool IsPageCountValid => paginator.IsPageCountValid;

        public override int PageCount => paginator.PageCount;

        public override Size PageSize
        {
            get { return definition.PageSize; }
            set
            {
                definition.PageSize = value;
                SetInnerPageSize();
            }
        }

        public override IDocumentPaginatorSource Source => paginator.Source;

        public override void ComputePageCount()
        {
            paginator.ComputePageCount();
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            var page = paginator.GetPage(pageNumber);
            if (page == DocumentPage.Missing)
            {
                return page;
            }

            var visual = new ContainerVisual();
            var table = pageNumber > 0 ? ContinuedTable(page) : null;
            if (table != null)
            {
                // The header goes where the page's text starts, and the page's text moves down below it; the room
                // kept free at the foot of every page leaves space for that. A visual has one parent, so each page
                // gets its own drawing of the header.
                var header = RenderHeader(table);
                var headerVisual = new ContainerVisual { Transform = new TranslateTransform(0, document.PagePadding.Top) };
                headerVisual.Children.Add(header.Visual);
                visual.Children.Add(headerVisual);

                var content = new ContainerVisual { Transform = new TranslateTransform(0, header.Height) };
                content.Children.Add(page.Visual);
                visual.Children.Add(content);
            }
            else
            {
                visual.Children.Add(page.Visual);
            }

            var size = definition.PageSize;
            return new DocumentPage(visual, size, new Rect(size), page.ContentBox);
        }

        private void SetInnerPageSize()
        {
            paginator.PageSize = new Size(definition.PageSize.Width, Math.Max(1, definition.PageSize.Height - headerRoom));
        }

        /// <summary>
        /// The table the page starts inside, when the page doesn't start at its header; otherwise null.
        /// </summary>
        private Table ContinuedTable(DocumentPage page)
        {
            var position = paginator.GetPagePosition(page) as TextPointer;
            if (position == null)
            {
                return null;
            }

            // The page starts inside a table when an element around its first position belongs to one.
            DependencyObject element = position.Parent;
            while (element != null && !(element is Table))
            {
                element = (element as FrameworkContentElement)?.Parent;
            }

            var table = element as Table;
            if (table == null || !headers.Contains(table))
            {
                return null;
            }

            return position.CompareTo(table.RowGroups[0].Rows[0].ContentEnd) >= 0 ? table : null;
        }

        /// <summary>
        /// The tables of the document with a header row and more rows after it.
        /// </summary>
        private static IEnumerable<Table> Tables(DependencyObject parent)
        {
            foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
            {
                if (child is Table table && table.RowGroups.Sum(g => g.Rows.Count) > 1 && table.RowGroups[0].Rows.Count > 0)
                {
                    yield return table;
                }

                foreach (var inner in Tables(child))
                {
                    yield return inner;
                }
            }
        }

        /// <summary>
        /// Draws the table's first row alone, as wide as the document's text, in a table of the same columns.
        /// </summary>
        private Header RenderHeader(Table table)
        {
            var row = table.RowGroups[0].Rows[0];
            var headerTable = new Table
            {
                CellSpacing = table.CellSpacing,
                FontFamily = table.FontFamily,
                FontSize = table.FontSize,
                FontWeight = table.FontWeight,
                Foreground = table.Foreground,
                Margin = new Thickness(table.Margin.Left, 0, table.Margin.Right, 0)
            };
            foreach (var column in table.Columns)
            {
                headerTable.Columns.Add(new TableColumn { Width = column.Width, Background = column.Background });
            }

            var group = new TableRowGroup();
            group.Rows.Add((TableRow)XamlReader.Parse(XamlWriter.Save(row)));
            headerTable.RowGroups.Add(group);

            var headerDocument = new FlowDocument(headerTable)
            {
                PageWidth = definition.PageSize.Width,
                PageHeight = definition.PageSize.Height,
                PagePadding = new Thickness(document.PagePadding.Left, 0, document.PagePadding.Right, 0),
                ColumnWidth = document.ColumnWidth,
                ColumnGap = document.ColumnGap
            };
            var headerPaginator = ((IDocumentPaginatorSource)headerDocument).DocumentPaginator;
            headerPaginator.PageSize = definition.PageSize;
            var headerPage = headerPaginator.GetPage(0);
            var bounds = VisualTreeHelper.GetDescendantBounds(headerPage.Visual);

            return new Header
            {
                Visual = headerPage.Visual,
                Height = bounds.IsEmpty ? 0 : bounds.Bottom
            };
        }

        private class Header
        {
            public Visual Visual;
            public double Height;
        }
    }
}
