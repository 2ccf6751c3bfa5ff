/*
 * Builds a printable WPF FlowDocument for one contact's stock movements over a date range: a title
 * paragraph, a table of individual transaction lines, then a table of per-product totals.
 * BuildDocument is the entry point; it adds the blocks in print order and passes the same combined
 * value flag to both table builders. Both tables format their units column through QuantityString,
 * which reads the ShowUnits and ShowCrates switches of the view model given to the constructor, so
 * those switches must be set before a build. Optional transaction columns (invoice, notes,
 * reference, product code) appear only when at least one line has a non-blank value for them.
 */
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.Printing;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace ValreTra.FarmManager.Stock
{
    public class DespatchDocumentBuilder
    {
        /// <summary>
        /// Print options read by QuantityString on every call, so changes to ShowUnits or
        /// ShowCrates between builds change the units text.
        /// </summary>
        private readonly DespatchPrintOptionsViewModel model;

        public DespatchDocumentBuilder(DespatchPrintOptionsViewModel model)
        {
            this.model = model;            
        }

        /// <summary>
        /// Money columns appear only when both showValue and includeValue are true; receipts only
        /// switches the title wording between receipt and despatch.
        /// </summary>
        public FlowDocument BuildDocument(StockTransactionTotalWrapper customer, bool showValue, bool includeValue, DateTime fromDate, DateTime toDate, bool receipts)
        {
            // Combines the two flags so the rest of the method checks a single one; for example
            // showValue true with includeValue false prints no prices or values.
            showValue &= includeValue;

            var document = new FlowDocument();
            document.FontSize = 11;
            var title = new Paragraph() { FontSize = 14 };
            // The two placeholders take the short from and to dates; the farm name is put in front
            // before formatting.
            var rct = receipts ? " Receipt  {0} - {1}" : " Despatch  {0} - {1}";
            title.Inlines.Add(new Run(string.Format(FarmConfiguration.Name + rct, fromDate.ToShortDateString(), toDate.ToShortDateString())));

            title.Inlines.Add(new LineBreak());
            // A missing contact gives an empty second title line rather than failing.
            title.Inlines.Add(new Run(customer.StockTransactionTotal.Contact?.Name ?? ""));
            document.Blocks.Add(title);
            // Blocks print in the order they are added, so the transaction detail comes before the
            // totals table. Both calls fall back to the farm currency when the contact has none.
            BuildTransactions(document, customer.StockTransactionTotal.Transactions, customer.StockTransactionTotal.Contact, showValue);
            BuildTotals(document, customer.StockTransactionTotal.ProductTotals, customer.StockTransactionTotal.Contact?.Currency ?? FarmConfiguration.Currency, customer.StockTransactionTotal.Weight, showValue);
            return document;
        }

        /// <summary>
        /// Lays out one row per product total and a closing total row. The money column sums
        /// quantity times price for each product, while the total weight comes in as a separate
        /// argument rather than being summed from the rows.
        /// </summary>
        private void BuildTotals(FlowDocument doc, List<ProductTotal> list, string c, decimal weight, bool showValue)
        {
            var table = new Table();
            doc.Blocks.Add(table);
            table.CellSpacing = 0;
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            // Two extra columns hold price and value, matching the two extra heading and row cells
            // added under the same flag.
            if (showValue)
            {
                table.Columns.Add(new TableColumn());
                table.Columns.Add(new TableColumn());
            }
            var contentGroup = new TableRowGroup();
            table.RowGroups.Add(contentGroup);
            var heading = new TableRow();
            // The product heading spans two columns, and every product row spans the same two, so
            // the later cells stay aligned under their headings.
            heading.Cells.Add(new TableCell(new Paragraph(new Run(Locale
                .Current.GetText("DESPATCH_PRODUCT")))) { ColumnSpan = 2 }.ApplyFirstColumnHeaderBorder());
            heading.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_UNITS")))).ApplyHeaderBorder());
            heading.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_WEIGHT")))).ApplyHeaderBorder());

            if (showValue)
            {
                heading.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_PRICE")))).ApplyHeaderBorder());
                heading.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_VALUE")))).ApplyHeaderBorder());
            }
            heading.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))));
            heading.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))));
            contentGroup.Rows.Add(heading);
            decimal total = 0;
            foreach (var pt in list)
            {
                var row = new TableRow();
                row.Cells.Add(
                    new TableCell(
                        new Paragraph(new Run(pt.ProductName))) { ColumnSpan = 2 }.ApplyLeftOnlyBorder());
                // Units text follows the same ShowUnits and ShowCrates rules as the transaction
                // table.
                var unitsString = QuantityString(pt.Quantity, pt.CrateSize);
                row.Cells.Add(
                    new TableCell(new Paragraph(new Run(unitsString)))
                    { TextAlignment = System.Windows.TextAlignment.Right }
                    .ApplyLeftOnlyBorder());
                // Whichever cell ends the row, the value cell here or the weight cell below, is
                // the one given the closing ApplyBorder call instead of ApplyLeftOnlyBorder.
                if (showValue)
                {
                    row.Cells.Add(new TableCell(new Paragraph(new Run(pt.Weight.ToWeightString())))
                    { TextAlignment = System.Windows.TextAlignment.Right }
                        .ApplyLeftOnlyBorder());
                    row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.Format("{0:C2}", c, pt.ProductPrice)))){ TextAlignment = System.Windows.TextAlignment.Right }.ApplyLeftOnlyBorder());
                    row.Cells.Add(
                    new TableCell(new Paragraph(new Run(Locale.Current.Format("{0:C2}", c, pt.Quantity * pt.ProductPrice)))) { TextAlignment = System.Windows.TextAlignment.Right }
                        .ApplyBorder(0.5, 0, 0.5, 0));
                }
                else
                {
                    row.Cells.Add(new TableCell(new Paragraph(new Run(pt.Weight.ToWeightString())))
                    { TextAlignment = System.Windows.TextAlignment.Right }
                        .ApplyBorder(0.5, 0, 0.5, 0));
                }
                contentGroup.Rows.Add(row);
                // Accumulates even when values are hidden; it is only printed when showValue is
                // true. For example, quantity 3 at price 2.50 adds 7.50.
                total += (pt.Quantity * pt.ProductPrice);
            }
            var total_row = new TableRow();
            // Spanning three columns puts the label under the product (two columns) and units
            // cells, so the total weight lines up under the weight heading.
            total_row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_TOTAL")))) { FontWeight = FontWeights.Bold, ColumnSpan = 3 }.ApplyBorder(0.5, 1, 0, 1));
            total_row.Cells.Add(new TableCell(new Paragraph(new Run(weight.ToWeightString()))) { TextAlignment = System.Windows.TextAlignment.Right }.ApplyBorder(0.5, 1, 0.5, 1));
            if (showValue)
            {
                // Empty cell keeps the money total under the value column rather than under price.
                total_row.Cells.Add(new TableCell(new Paragraph(new Run(""))) { TextAlignment = System.Windows.TextAlignment.Right }.ApplyBorder(0.5, 1, 0.5, 1));
                total_row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.Format("{0:C2}", c, total)))) { FontWeight = FontWeights.Bold, TextAlignment = System.Windows.TextAlignment.Right }.ApplyBorder(0.5, 1, 0.5, 1));
            }
            contentGroup.Rows.Add(total_row);
        }

        /// <summary>
        /// Returns plain units, crates, both, or an empty string when neither ShowUnits nor
        /// ShowCrates is set. With both set, quantity 120 and crate size 12 give the plain number
        /// in N format followed by " (10 x 12)"; with only ShowCrates set the result is "10 x 12".
        /// </summary>
        private string QuantityString(decimal productTotalQuantity, int productTotalCrateSize)
        {
            var unitsString = string.Empty;
            // A crate size of 0 or 1 cannot be shown as crates, so with ShowCrates on the plain
            // quantity is shown instead.
            if (model.ShowUnits || (model.ShowCrates && productTotalCrateSize <= 1))
            {
                unitsString = productTotalQuantity.ToString("N");
            }
            if (model.ShowCrates && productTotalCrateSize > 1)
            {
                var str = "{0} x {1}";
                // When the plain quantity is already present, the crate breakdown is wrapped in
                // parentheses after a space.
                if (unitsString != string.Empty)
                {
                    unitsString += " ";
                    str = "(" + str + ")";
                }
                // The crate count is a decimal division, so a quantity that is not a whole number
                // of crates prints a fractional count.
                unitsString += string.Format(str, productTotalQuantity / productTotalCrateSize, productTotalCrateSize);
            }

            return unitsString;
        }

        /// <summary>
        /// Scans the lines once to decide which optional columns to show, then builds the heading
        /// and one row per detail with a non-zero quantity, grouping each transaction's details
        /// under a single date.
        /// </summary>
        private void BuildTransactions(FlowDocument doc, IEnumerable<StockTransactionData> stockTransactionDatas, ContactData contact, bool value)
        {
            var table = new Table();
            doc.Blocks.Add(table);
            var showInvoice = false;
            var showNotes = false;
            var showReference = false;
            var showCode = false;
            foreach (var line in stockTransactionDatas)
            {
                if (!showInvoice && !string.IsNullOrWhiteSpace(line.Invoice))
                {
                    showInvoice = true;
                }

                if (!showNotes && !string.IsNullOrWhiteSpace(line.Notes))
                {
                    showNotes = true;
                }

                if (!showReference && !string.IsNullOrWhiteSpace(line.Reference))
                {
                    showReference = true;
                }

                // Product codes live on the details, so this looks through them only until the
                // first non-blank code is found.
                if (!showCode)
                {
                    foreach (var detail in line.Details)
                    {
                        if (!showCode && !string.IsNullOrWhiteSpace(detail.ProductCode))
                        {
                            showCode = true;
                            break;
                        }
                    }
                }

                // Stops scanning as soon as all four optional columns are known to be needed.
                if (showInvoice && showNotes && showReference && showCode)
                {
                    break;
                }
            }

            table.CellSpacing = 0;
            table.Columns.Add(new TableColumn());
            if (showInvoice)
            {
                table.Columns.Add(new TableColumn());
            }
            if (showNotes)
            {
                table.Columns.Add(new TableColumn());
            }
            if (showReference)
            {
                table.Columns.Add(new TableColumn());
            }
            if (showCode)
            {
                table.Columns.Add(new TableColumn());
            }
            // These three columns take the product cell, which spans two, and the units cell; the
            // first column added above is the date.
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            if (value)
            {                
                table.Columns.Add(new TableColumn());
                table.Columns.Add(new TableColumn());
            }
            

            var contentGroup = new TableRowGroup();
            table.RowGroups.Add(contentGroup);
            var heading = new TableRow();
            heading.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_DATE")))).ApplyFirstColumnHeaderBorder());
            if (showInvoice)
            {
                heading.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_INVOICE")))).ApplyHeaderBorder());
            }
            if (showNotes)
            {
                heading.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_NOTE")))).ApplyHeaderBorder());
            }
            if (showReference)
            {
                heading.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_DOCKET")))).ApplyHeaderBorder());
            }
            if (showCode)
            {
                heading.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESAPTCH_CODE")))).ApplyHeaderBorder());
            }
            heading.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_PRODUCT")))) { ColumnSpan = 2 }.ApplyHeaderBorder());
            heading.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_UNITS")))).ApplyHeaderBorder());
            if (value)
            {
                heading.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_PRICE")))).ApplyHeaderBorder());
                heading.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("DESPATCH_VALUE")))).ApplyHeaderBorder());
            }
            contentGroup.Rows.Add(heading);
            // True for the first printed detail of each transaction, so date, invoice, notes and
            // reference are written once per transaction and left blank on its later rows.
            var first = true;
            var contactCurrency = contact?.Currency ?? FarmConfiguration.Currency;
            var totals = new Dictionary<string, decimal>();
            TableRow row = null;
            foreach (var t in stockTransactionDatas)
            {
                // A transaction's own currency wins; otherwise the contact's currency, then the
                // farm default, is used to format its prices.
                var currency = t.Currency ?? contactCurrency;
                if (!totals.ContainsKey(currency))
                {
                    totals[currency] = 0;
                }
                foreach (var d in t.Details)
                {
                    // Zero-quantity details produce no row and do not clear first, so the
                    // transaction header moves onto the next printed detail; a transaction whose
                    // details are all zero prints nothing.
                    if (d.Quantity == 0)
                    {
                        continue;
                    }
                    row = new TableRow();
                    row.Cells.Add(new TableCell(new Paragraph(new Run(first ? t.Date.ToShortDateString() : string.Empty))).ApplyLeftOnlyBorder()); 
                    if (showInvoice)
                    {
                        row.Cells.Add(new TableCell(new Paragraph(new Run(first ? t.Invoice : string.Empty))));
                    }
                    if (showNotes)
                    {
                        row.Cells.Add(new TableCell(new Paragraph(new Run(first ? t.Notes : string.Empty))));
                    }
                    if (showReference)
                    {
                        row.Cells.Add(new TableCell(new Paragraph(new Run(first ? t.Reference : string.Empty))));
                    }
                    if (showCode)
                    {
                        // Unlike the header columns, the code is repeated on every detail row.
                        row.Cells.Add(new TableCell(new Paragraph(new Run(d.ProductCode))));
                    }
                    row.Cells.Add(new TableCell(new Paragraph(new Run(d.ProductName))) { ColumnSpan = 2 });
                    // A missing crate size becomes 0, which QuantityString treats like a crate
                    // size of 1, so no crate breakdown is printed.
                    var unitsString = QuantityString(d.Quantity, d.CrateSize.GetValueOrDefault(0));                    
                    
                    if (value)
                    {
                        row.Cells.Add(new TableCell(new Paragraph(new Run(unitsString))) { TextAlignment = System.Windows.TextAlignment.Right });
                        // Unit price and line value are left blank unless greater than zero.
                        row.Cells.Add(new TableCell(new Paragraph(new Run(d.UnitValue.GetValueOrDefault() > 0 ? Locale.Current.Format("{0:C2}", currency, d.UnitValue.GetValueOrDefault()) : string.Empty)))
                        { TextAlignment = System.Windows.TextAlignment.Right });
                        row.Cells.Add(new TableCell(new Paragraph(new Run(value && d.Value > 0 ? Locale.Current.Format("{0:C2}", currency, d.Value) : string.Empty)))
                        { TextAlignment = System.Windows.TextAlignment.Right }
                            .ApplyRightOnlyBorder());
                    }
                    else
                    {
                        // Without money columns the units cell ends the row and gets the right
                        // border.
                        row.Cells.Add(new TableCell(new Paragraph(new Run(unitsString))) { TextAlignment = System.Windows.TextAlignment.Right }.ApplyRightOnlyBorder());
                    }
                    contentGroup.Rows.Add(row);
                    first = false;
                    totals[currency] += d.Value ?? 0;
                }
                // Resets the flag so the next transaction starts a new group with its date.
                first = true;
            }

            // make sure any total border is different to the cell borders above
            if (row != null)
            {
                // row still refers to the last row added by the loop; its cells are restyled so
                // the table ends with a heavier slate-gray bottom line, with outer side borders
                // only on the first and last cells.
                var first_cell = true;
                var last = row.Cells.Last();
                foreach (var cell in row.Cells)
                {
                    var is_last = Equals(cell, last);
                    cell.BorderBrush = System.Windows.Media.Brushes.SlateGray;
                    cell.BorderThickness = new Thickness(first_cell ? 0.5 : 0, 0, is_last ? 0.5 : 0, 1);
                    first_cell = false;
                }
            }
           
        }
    }
}
