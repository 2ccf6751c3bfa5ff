/*
 * Builds printable WPF FlowDocuments that tabulate yield per house for a date range, with one row
 * per house and a bold totals row from the separate total view at the bottom. Build makes one
 * column per product, and BuildCategories makes one column per category or per category and
 * subcategory, depending on whether the total view has any subcategories. Every entry point starts
 * from BuildHeader, which supplies the document and its title paragraph, then appends a single
 * table. Column headers and totals cells come from the total view. Each house row looks up its own
 * matching entry and leaves blank cells where it has none, so the columns stay aligned.
 */
using ValreTra.FarmManager.Houses.Views;
using ValreTra.FarmManager.Printing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace ValreTra.FarmManager.Houses
{
    /// <summary>
    /// Has no fields, so each call builds a new, independent document.
    /// </summary>
    public static class HouseOverviewPrinter
    {
        /// <summary>
        /// Product layout with columns House, Yield, then one per product in total.Products. The
        /// product header cells and the totals-row product cells are filled only while the first
        /// record is processed, so an empty records list leaves those rows with House and Yield
        /// alone. Each house row gets a cell for every product, blank when the house lacks it,
        /// which keeps its cells under their headers.
        /// </summary>
        public static FlowDocument Build(List<HouseTotalView> records, DateTime fromDate, DateTime toDate, HouseTotalView total)
        {
            var document = BuildHeader(fromDate, toDate);
            var foremanTable = new Table();
            document.Blocks.Add(foremanTable);
            foremanTable.CellSpacing = 0;

            // The column count is fixed from the total view. Rows match it only because each row
            // iterates these same products below.
            var numberOfProducts = total.Products.Count;

            foremanTable.Columns.Add(new TableColumn());
            foremanTable.Columns.Add(new TableColumn()); // weight col

            for (var i = 0; i < numberOfProducts; i++)
            {
                foremanTable.Columns.Add(new TableColumn());
            }

            // Build indicator
            var foremanRowGroup = new TableRowGroup();
            foremanTable.RowGroups.Add(foremanRowGroup);

            var foremanHeadingRow = new TableRow();
            foremanHeadingRow.Cells.Add(new TableCell(new Paragraph(new Run("House"))) { Padding = new Thickness(2) }.ApplyFirstColumnHeaderBorder());
            foremanHeadingRow.Cells.Add(new TableCell(new Paragraph(new Run("Yield"))) { Padding = new Thickness(2) }.ApplyHeaderBorder());


            foremanRowGroup.Rows.Add(foremanHeadingRow);

            // Sorted heaviest first, so product columns appear in descending order of total
            // weight. The query is deferred and re-evaluated for each record over the same source,
            // so it yields the same order every time and the headers and every row line up.
            var products = total.Products.OrderByDescending(product => product.Weight);

            // Built now but appended only after all house rows, so it prints last.
            var totalsRow = new TableRow() { FontWeight = FontWeights.Bold };
            
            totalsRow.Cells.Add(new TableCell(new Paragraph() { Inlines = { new Run(total.HouseName) } }) { Padding = new Thickness(2) }.ApplyFirstColumnBorder());
            totalsRow.Cells.Add(new TableCell(new Paragraph { Inlines = { new Run($"{total.Weight.ToWeightString()}") } }) { Padding = new Thickness(2) }.ApplyBorder());

            // True only during the first record, when the heading and totals rows receive their
            // product cells. Later records add only their own cells.
            var drawHeaders = true;
            foreach (var foreman in records)
            {
                var foremanRow = new TableRow();
                foremanRow.Cells.Add(new TableCell(new Paragraph(new Run(foreman.HouseName))) { Padding = new Thickness(2) }.ApplyFirstColumnBorder());
                foremanRow.Cells.Add(new TableCell(new Paragraph(new Run($"{foreman.Weight.ToWeightString()}")) { }) { Padding = new Thickness(2) }.ApplyBorder());


                foremanRowGroup.Rows.Add(foremanRow);

                foreach (var productTotal in products)
                {
                    if (drawHeaders)
                    {
                        foremanHeadingRow.Cells.Add(new TableCell(new Paragraph(new Run(productTotal.ProductName)) { TextAlignment = TextAlignment.Center }) { Padding = new Thickness(2) }.ApplyHeaderBorder());

                        var totalValues = new Paragraph(new Run(productTotal.Weight.ToWeightString()));
                        totalValues.Inlines.Add((new LineBreak()));
                        totalValues.Inlines.Add(new Run($"{productTotal.Percentage.ToPercentageString()}"));
                        totalsRow.Cells.Add(new TableCell(totalValues) { TextAlignment = TextAlignment.Right, Padding = new Thickness(2) }.ApplyBorder());
                    }

                    // Matched by ProductGuid, not by name. A house without this product gets empty
                    // text on both lines but still gets a cell.
                    var foremanProduct = foreman.Products.FirstOrDefault(product => product.ProductGuid == productTotal.ProductGuid);

                    var cellValues = new Paragraph(new Run(foremanProduct != null ? foremanProduct.Weight.ToWeightString() : string.Empty)) { TextAlignment = TextAlignment.Right };
                    cellValues.Inlines.Add((new LineBreak()));
                    cellValues.Inlines.Add(new Run($"{(foremanProduct != null ? foremanProduct.Percentage.ToPercentageString() : string.Empty)}"));
                    foremanRow.Cells.Add(new TableCell(cellValues) { Padding = new Thickness(2) }.ApplyBorder());
                }

                drawHeaders = false;
            }

            // Added after the loop so the totals sit beneath every house row.
            foremanRowGroup.Rows.Add(totalsRow);


            return document;
        }

        /// <summary>
        /// Creates the document at font size 11 with one title paragraph. The title is the
        /// configured farm name, "House Totals", and both dates in the current culture's short date
        /// format.
        /// </summary>
        private static FlowDocument BuildHeader(DateTime fromDate, DateTime toDate)
        {
            var document = new FlowDocument() { FontSize = 11 };
            var paragraph = new Paragraph();
            paragraph.Inlines.Add(new Run(string.Format(FarmConfiguration.Name + " House Totals {0} - {1}", fromDate.ToShortDateString(), toDate.ToShortDateString())));
            document.Blocks.Add(paragraph);
            return document;
        }

        /// <summary>
        /// A non-empty total.ProductSubCategories selects the two-level header table. Otherwise the
        /// flat table is used, which is laid out like Build but keyed by category name.
        /// </summary>
        public static FlowDocument BuildCategories(List<HouseTotalView> houseTotals, DateTime fromDate, DateTime toDate, HouseTotalView total)
        {
            var document = BuildHeader(fromDate, toDate);
            var details = new Table();
            document.Blocks.Add(details);
            details.CellSpacing = 0;

            var hasSubCategories = total.ProductSubCategories.Count > 0;

            if (hasSubCategories)
            {
                BuildSubCategoriesTable(details, houseTotals, total);
            }
            else
            {
                BuildCategoriesTable(details, houseTotals, total);
            }
            return document;
        }

        /// <summary>
        /// Two-level layout. The heading row holds House spanning both header rows, a Total group,
        /// then one group per category, and the sub-heading row holds the cells beneath those
        /// groups. Example: category A with a1 and a2 and category B with b1 give House, then Total
        /// spanning 3 (Yield, A, B), then A spanning 3 (Yield, a1, a2), then B spanning 2 (Yield,
        /// b1), for 9 columns in all.
        /// </summary>
        private static void BuildSubCategoriesTable(Table details, List<HouseTotalView> houseTotals, HouseTotalView total)
        {
            // Only the House column is added here. Category groups add their columns inside the
            // second loop, and the Total group's columns come from the padding step after it.
            details.Columns.Add(new TableColumn()); // House column
            var tableRowGroup = new TableRowGroup();
            details.RowGroups.Add(tableRowGroup);

            var headingRow = new TableRow();
            // With RowSpan 2, the sub-heading row has no cell in this column, which is why the
            // column padding later adds one to that row's cell count.
            headingRow.Cells.Add(new TableCell(new Paragraph(new Run("House"))) { Padding = new Thickness(2), RowSpan = 2 }.ApplyFirstColumnHeaderBorder());
            // Spans the overall Yield column plus one column per category, matching the cells the
            // first loop adds to the sub-heading row.
            headingRow.Cells.Add(new TableCell(new Paragraph(new Run("Total"))) { Padding = new Thickness(2), ColumnSpan = total.ProductCategories.Count + 1 }.ApplyHeaderBorder());

            var subHeadingRow = new TableRow();
            subHeadingRow.Cells.Add(new TableCell(new Paragraph(new Run("Yield"))) { Padding = new Thickness(2), FontWeight = FontWeights.Bold }.ApplyBorder());

            var totalsRow = new TableRow() { FontWeight = FontWeights.Bold };
            totalsRow.Cells.Add(new TableCell(new Paragraph() { Inlines = { new Run(total.HouseName) } }) { Padding = new Thickness(2) }.ApplyFirstColumnBorder());
            totalsRow.Cells.Add(new TableCell(new Paragraph { Inlines = { new Run($"{total.Weight.ToWeightString()}") } }) { Padding = new Thickness(2) }.ApplyBorder());

            // The first pass fills the Total group: one sub-heading per category, with that
            // category's weight and percentage in the totals row.
            foreach (var productCategories in total.ProductCategories)
            {
                subHeadingRow.Cells.Add(new TableCell(new Paragraph(new Run($"{productCategories.ProductCategory}")) { }) { Padding = new Thickness(2) }.ApplyBorder());

                var productCategoryWeightPercentage = new Paragraph(new Run($"{productCategories.Weight.ToWeightString()}"));
                productCategoryWeightPercentage.Inlines.Add((new LineBreak()));
                productCategoryWeightPercentage.Inlines.Add(new Run($"{productCategories.Percentage.ToPercentageString()}"));

                totalsRow.Cells.Add(new TableCell(productCategoryWeightPercentage) { TextAlignment = TextAlignment.Right, Padding = new Thickness(2) }.ApplyBorder());
            }

            // The second pass adds each category's own group: a Yield column followed by one
            // column per subcategory, with matching sub-heading and totals cells.
            foreach (var productCategory in total.ProductCategories)
            {
                var subCategories = total.SubCategories(productCategory.ProductCategory);

                // One column per subcategory plus the category's Yield column. For A with a1 and
                // a2 this is 3, which is also the heading cell's ColumnSpan.
                var subCategoryNumberOfColumns = (subCategories == null ? 1 : subCategories.Count()) + 1; // count the yield column too

                for (var i = 0; i < subCategoryNumberOfColumns; i++)
                {
                    // Add extra column for each subcategory we need to show
                    details.Columns.Add(new TableColumn());
                }

                // Add category and yield headings
                headingRow.Cells.Add(new TableCell(new Paragraph(new Run(productCategory.ProductCategory))) { Padding = new Thickness(2), ColumnSpan = subCategoryNumberOfColumns }.ApplyHeaderBorder());
                subHeadingRow.Cells.Add(new TableCell(new Paragraph(new Run("Yield")) { }) { Padding = new Thickness(2), FontWeight = FontWeights.Bold }.ApplyBorder());
                var categoryWeightPercentage = new Paragraph(new Run($"{productCategory.Weight.ToWeightString()}"));
                categoryWeightPercentage.Inlines.Add((new LineBreak()));
                categoryWeightPercentage.Inlines.Add(new Run($"{productCategory.Percentage.ToPercentageString()}"));
                totalsRow.Cells.Add(new TableCell(categoryWeightPercentage) { TextAlignment = TextAlignment.Right, Padding = new Thickness(2) }.ApplyBorder());

                // Add subcategory headings
                foreach (var productSubCategory in subCategories)
                {
                    subHeadingRow.Cells.Add(new TableCell(new Paragraph(new Run($"{productSubCategory.ProductSubCategory}"))) { Padding = new Thickness(2) }.ApplyBorder());
                    var subCategoryWeightPercentage = new Paragraph(new Run($"{productSubCategory.Weight.ToWeightString()}"));
                    subCategoryWeightPercentage.Inlines.Add((new LineBreak()));
                    subCategoryWeightPercentage.Inlines.Add(new Run($"{productSubCategory.Percentage.ToPercentageString()}"));
                    totalsRow.Cells.Add(new TableCell(subCategoryWeightPercentage) { TextAlignment = TextAlignment.Right, Padding = new Thickness(2) }.ApplyBorder());
                }
            }

            // Adds the columns not yet created, which are the Total group's. In the example the
            // loop created 1 + 3 + 2 = 6 columns and the sub-heading row has 8 cells, plus 1 for
            // the House column. So i runs from 6 to 8 and adds 3 columns.
            for (var i = details.Columns.Count; i < subHeadingRow.Cells.Count + 1; i++)
            {
                details.Columns.Add(new TableColumn());
            }

            // The header rows go in only now, after all their cells exist, and ahead of every
            // house row.
            tableRowGroup.Rows.Add(headingRow);
            tableRowGroup.Rows.Add(subHeadingRow);

            // Each house row must emit its cells in the same order as the sub-heading row: name,
            // overall yield, one cell per category for the Total group, then for each category its
            // yield followed by its subcategories.
            foreach (var houseTotal in houseTotals)
            {
                var houseRow = new TableRow();
                houseRow.Cells.Add(new TableCell(new Paragraph(new Run(houseTotal.HouseName))) { Padding = new Thickness(2) }.ApplyFirstColumnBorder());
                houseRow.Cells.Add(new TableCell(new Paragraph(new Run(houseTotal.Weight.ToWeightString()))) { Padding = new Thickness(2) }.ApplyBorder());

                tableRowGroup.Rows.Add(houseRow);

                // Output categories
                foreach (var productCategory in total.ProductCategories)
                {
                    // Categories match by exact, case-sensitive name. A category the house lacks
                    // still produces a blank two-line cell to hold its column.
                    var houseProductCategory = houseTotal.ProductCategories.FirstOrDefault(c => string.Equals(c.ProductCategory, productCategory.ProductCategory));
                   
                    var houseProductCategoryWeightPercentage = new Paragraph(new Run(houseProductCategory != null ? houseProductCategory.Weight.ToWeightString() : string.Empty));
                    houseProductCategoryWeightPercentage.Inlines.Add((new LineBreak()));
                    houseProductCategoryWeightPercentage.Inlines.Add(new Run($"{(houseProductCategory != null ? houseProductCategory.Percentage.ToPercentageString() : string.Empty)}"));
                    houseRow.Cells.Add(new TableCell(houseProductCategoryWeightPercentage) { TextAlignment = TextAlignment.Right, Padding = new Thickness(2) }.ApplyBorder());
                }

                // The second pass repeats the category cell as the first column of that category's
                // group, then adds one cell per subcategory.
                foreach (var productCategory in total.ProductCategories)
                {
                    var houseProductCategory = houseTotal.ProductCategories.FirstOrDefault(c => string.Equals(c.ProductCategory, productCategory.ProductCategory));
                    var houseProductCategoryWeightPercentage = new Paragraph(new Run(houseProductCategory != null ? houseProductCategory.Weight.ToWeightString() : string.Empty));
                    houseProductCategoryWeightPercentage.Inlines.Add((new LineBreak()));
                    houseProductCategoryWeightPercentage.Inlines.Add(new Run($"{(houseProductCategory != null ? houseProductCategory.Percentage.ToPercentageString() : string.Empty)}"));

                    houseRow.Cells.Add(new TableCell(houseProductCategoryWeightPercentage) { TextAlignment = TextAlignment.Right, Padding = new Thickness(2) }.ApplyBorder());

                    var subCategories = total.SubCategories(productCategory.ProductCategory);
                    // The house's own subcategory list for this category. It is searched by name
                    // for each subcategory taken from the total view, so the columns follow the
                    // total view's order.
                    var houseSubCategories = houseTotal.SubCategories(productCategory.ProductCategory);

                    foreach (var productSubCategory in subCategories)
                    {
                        // Output subcategories
                        var houseProductSubCategory = houseSubCategories.FirstOrDefault(c => string.Equals(productSubCategory.ProductSubCategory, c.ProductSubCategory));

                        houseProductCategoryWeightPercentage = new Paragraph(new Run(houseProductSubCategory != null ? houseProductSubCategory.Weight.ToWeightString() : string.Empty));
                        houseProductCategoryWeightPercentage.Inlines.Add((new LineBreak()));
                        houseProductCategoryWeightPercentage.Inlines.Add(new Run($"{(houseProductSubCategory != null ? houseProductSubCategory.Percentage.ToPercentageString() : string.Empty)}"));
                        houseRow.Cells.Add(new TableCell(houseProductCategoryWeightPercentage) { TextAlignment = TextAlignment.Right, Padding = new Thickness(2) }.ApplyBorder());
                    }
                }


            }

            // Appended last so the totals follow every house row.
            tableRowGroup.Rows.Add(totalsRow);
        }

        /// <summary>
        /// Flat layout like Build, but with one column per entry in total.ProductCategories, kept
        /// in their given order rather than sorted, and with houses matched by category name. As in
        /// Build, the header and totals category cells are added only for the first house, so an
        /// empty houseTotals leaves only House and Yield in those rows.
        /// </summary>
        private static void BuildCategoriesTable(Table details, List<HouseTotalView> houseTotals, HouseTotalView total)
        {
            var numberOfProducts = total.ProductCategories.Count;
            details.Columns.Add(new TableColumn());
            details.Columns.Add(new TableColumn()); // weight col

            for (var i = 0; i < numberOfProducts; i++)
            {
                details.Columns.Add(new TableColumn());
            }


            var houseRowGroup = new TableRowGroup();
            details.RowGroups.Add(houseRowGroup);

            // Build indicator
            //house total
            //        p1	p2
            //house	1	1
            //house	2	2
            // total	3	4
            var houseHeadingRow = new TableRow();
            houseHeadingRow.Cells.Add(new TableCell(new Paragraph(new Run("House"))) { Padding = new Thickness(2) }.ApplyFirstColumnHeaderBorder());
            houseHeadingRow.Cells.Add(new TableCell(new Paragraph(new Run("Yield"))) { Padding = new Thickness(2) }.ApplyHeaderBorder());

            houseRowGroup.Rows.Add(houseHeadingRow);


            var totalsRow = new TableRow() { FontWeight = FontWeights.Bold };
            totalsRow.Cells.Add(new TableCell(new Paragraph() { Inlines = { new Run(total.HouseName) } }) { Padding = new Thickness(2) }.ApplyFirstColumnBorder());
            totalsRow.Cells.Add(new TableCell(new Paragraph { Inlines = { new Run($"{total.Weight.ToWeightString()}") } }) { Padding = new Thickness(2) }.ApplyBorder());


            var drawHeaders = true;
            // Enumerated once per house, so every row gets its category cells in this same order.
            var categories = total.ProductCategories;
            foreach (var house in houseTotals)
            {
                var houseRow = new TableRow();
                houseRow.Cells.Add(new TableCell(new Paragraph(new Run(house.HouseName))) { Padding = new Thickness(2) }.ApplyFirstColumnBorder());
                houseRow.Cells.Add(new TableCell(new Paragraph(new Run(house.Weight.ToWeightString()))) { Padding = new Thickness(2) }.ApplyBorder());

                houseRowGroup.Rows.Add(houseRow);

                foreach (var cat in categories)
                {
                    if (drawHeaders)
                    {
                        houseHeadingRow.Cells.Add(new TableCell(new Paragraph(new Run(cat.ProductCategory)) { TextAlignment = TextAlignment.Center }) { Padding = new Thickness(2) }.ApplyHeaderBorder());

                        var totalValues = new Paragraph(new Run(cat.Weight.ToWeightString()));
                        totalValues.Inlines.Add((new LineBreak()));
                        totalValues.Inlines.Add(new Run($"{cat.Percentage.ToPercentageString()}"));

                        totalsRow.Cells.Add(new TableCell(totalValues) { TextAlignment = TextAlignment.Right, Padding = new Thickness(2) }.ApplyBorder());
                    }

                    // Exact name match. A missing category yields empty text but still a cell,
                    // keeping each row as wide as the heading row.
                    var houseCategory = house.ProductCategories.FirstOrDefault(c => string.Equals(c.ProductCategory, cat.ProductCategory));

                    var cellValues = new Paragraph(new Run(houseCategory != null ? houseCategory.Weight.ToWeightString() : string.Empty)) { TextAlignment = TextAlignment.Right };
                    cellValues.Inlines.Add((new LineBreak()));
                    cellValues.Inlines.Add(new Run($"{(houseCategory != null ? houseCategory.Percentage.ToPercentageString() : string.Empty)}"));


                    houseRow.Cells.Add(new TableCell(cellValues) { Padding = new Thickness(2) }.ApplyBorder());
                }

                drawHeaders = false;
            }

            houseRowGroup.Rows.Add(totalsRow);
        }
    }
}
