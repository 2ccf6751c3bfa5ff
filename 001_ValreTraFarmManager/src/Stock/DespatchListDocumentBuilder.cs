/*
 * Builds a WPF FlowDocument that reports stock receipts or despatches for a date range. The
 * document has a heading paragraph, then a per-product table, then a per-category table when
 * weight or percentage display is on. Both tables are built the same way: a header row, one row
 * per contact's transaction total, and a closing total row taken from the overall wrapper. Columns
 * are added while the header is filled, so each later row must add its cells in the same product
 * or category order. The print options model decides which figures are stacked in each cell,
 * separated by line breaks.
 */
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.Printing;
using ValreTra.FarmManager.Stock.Entities;
using ValreTra.FarmManager.Stock.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;

namespace ValreTra.FarmManager.Stock
{
    internal class DespatchListDocumentBuilder
    {
        /// <summary>
        /// Options are read at build time, not copied here, so changes to the model between calls
        /// change the next document.
        /// </summary>
        private DespatchPrintOptionsViewModel model;

        public DespatchListDocumentBuilder(DespatchPrintOptionsViewModel model)
        {
            this.model = model;
        }

        /// <summary>
        /// The totalWrapper holds the overall figures used for the header columns, the total row
        /// and percentage denominators; the transactions list supplies one row per contact and may
        /// itself contain totalWrapper, which both table builders skip.
        /// </summary>
        public FlowDocument BuildDocument(bool receipts, DateTime fromDate, DateTime toDate, StockTransactionTotalWrapper totalWrapper, List<StockTransactionTotalWrapper> transactions)
        {
            FlowDocument doc = new FlowDocument();
            doc.FontSize = 11;

            Paragraph despatchPara = new Paragraph();

            // The farm name is prepended before formatting, so the two placeholders receive the
            // short from and to dates, for example "Farm Despatch  01/03/2024 - 31/03/2024".
            string dateText = receipts ? " Receipt  {0} - {1}" : " Despatch  {0} - {1}";
            
            despatchPara.Inlines.Add(new Run(string.Format(FarmConfiguration.Name + dateText, fromDate.ToShortDateString(), toDate.ToShortDateString())));
            doc.Blocks.Add(despatchPara);

            // The totals table is added to the document first, so it prints above the category
            // breakdown.
            this.BuildTotals(doc, totalWrapper, transactions);
            this.BuildCategories(doc, totalWrapper, transactions);

            return doc;
        }

        private void BuildCategories(FlowDocument doc, StockTransactionTotalWrapper totalWrapper, List<StockTransactionTotalWrapper> transactions)
        {
            // Category cells show only weight and percentage, so with both off the whole table is
            // omitted rather than printed with blank cells.
            if(!this.model.ShowWeight && !this.model.ShowProductPercent)
                return;

            Table dTable = new Table();
            doc.Blocks.Add(dTable);
            dTable.CellSpacing = 0;
            dTable.Columns.Add(new TableColumn());
            dTable.Columns.Add(new TableColumn());

            var rows = new TableRowGroup();
            dTable.RowGroups.Add(rows);
            var headerRow = new TableRow();
            // The customer label spans the first two columns in every row, and the header, data
            // and total rows each put a weight cell right after it.
            headerRow.Cells.Add(new TableCell(new Paragraph(new Run("Customer"))) { ColumnSpan = 2 }.ApplyFirstColumnHeaderBorder());
            headerRow.Cells.Add(new TableCell(new Paragraph(new Run("Weight"))).ApplyHeaderBorder());

            var totalRow = new TableRow();
            totalRow.Cells.Add(new TableCell(new Paragraph(new Run("Total"))) { ColumnSpan = 2 }.ApplyFirstColumnBorder());
            // With only percentages enabled the overall weight cell is left blank rather than
            // showing 100 percent.
            totalRow.Cells.Add(new TableCell(new Paragraph(new Run(this.model.ShowWeight ? totalWrapper.StockTransactionTotal.Weight.ToWeightString() : ""))).ApplyBorder());

            // Each overall category fixes one column; the header cell and the total row cell are
            // appended together so they stay aligned.
            foreach (var ctg in totalWrapper.StockTransactionTotal.CategoryTotals)
            {
                dTable.Columns.Add(new TableColumn());
                headerRow.Cells.Add(new TableCell(new Paragraph(new Run(ctg.ProductCategory))).ApplyHeaderBorder());

                List<Inline> txts = new List<Inline>();
                if (this.model.ShowWeight)
                {
                    txts.Add(new Run(ctg.Weight.ToWeightString()));
                }
                if (this.model.ShowProductPercent)
                {
                    // A line break is inserted only when a weight run precedes it, so a
                    // percent-only cell has no leading blank line.
                    if (txts.Count > 0)
                    {
                        txts.Add(new LineBreak());
                    }
                    txts.Add(new Run(ctg.Percentage.ToPercentageString()));
                }
                var pgraph = new Paragraph() { KeepTogether = true };
                foreach (var tt in txts)
                {
                    pgraph.Inlines.Add(tt);
                }
                totalRow.Cells.Add(new TableCell(pgraph).ApplyBorder());
            }
            // The header is added now, but the total row built above is only appended after all
            // contact rows, so totals print at the bottom.
            rows.Rows.Add(headerRow);

            transactions.ForEach((StockTransactionTotalWrapper st) =>
            {
                var total = st.StockTransactionTotal;
                // The overall wrapper is matched by reference and skipped so its figures appear
                // only in the total row, not as a contact row.
                if (st == totalWrapper)
                    return;

                // Keys each contact's categories by name for lookup; a contact total with the same
                // category twice makes ToDictionary throw.
                var productDict = total.CategoryTotals.ToDictionary((prd) => prd.ProductCategory);

                var row = new TableRow();
                // A contact-less total still gets a row, labelled with an empty name.
                row.Cells.Add(new TableCell(new Paragraph(new Run(total.Contact == null ? "" : total.Contact.Name)) { KeepTogether = true }) { ColumnSpan = 2 }.ApplyFirstColumnBorder());

                List<Inline> txts = new List<Inline>();
                if (this.model.ShowWeight)
                {
                    txts.Add(new Run(total.Weight.ToWeightString()));
                }
                if (this.model.ShowProductPercent)
                {
                    if (txts.Count > 0)
                    {
                        txts.Add(new LineBreak());
                    }
                    // The contact's share is its weight relative to the overall total weight, not
                    // a stored percentage.
                    txts.Add(new Run(total.Weight.AsPercentage(totalWrapper.StockTransactionTotal.Weight)));
                }
                var pgraph = new Paragraph() { KeepTogether = true };
                foreach (var tt in txts)
                {
                    pgraph.Inlines.Add(tt);
                }
                row.Cells.Add(new TableCell(pgraph).ApplyBorder());

                // Cells follow the overall category order, not the contact's own, so each value
                // lands under its header column.
                foreach (var ctg in totalWrapper.StockTransactionTotal.CategoryTotals)
                {
                    ProductTotal value;
                    if (!productDict.TryGetValue(ctg.ProductCategory, out value))
                    {
                        // A category the contact did not take still needs an empty cell, or later
                        // cells would shift left into the wrong columns.
                        row.Cells.Add(new TableCell(new Paragraph(new Run(""))).ApplyBorder());
                        continue;
                    }

                    List<Inline> cellElements = new List<Inline>();
                    if (this.model.ShowWeight)
                    {
                        cellElements.Add(new Run(value.Weight.ToWeightString()));
                    }
                    if (this.model.ShowProductPercent)
                    {
                        if (cellElements.Count > 0)
                        {
                            cellElements.Add(new LineBreak());
                        }
                        cellElements.Add(new Run(value.Percentage.ToPercentageString()));
                    }
                    var labelParagraph = new Paragraph() { KeepTogether = true };
                    foreach (var tt in cellElements)
                    {
                        labelParagraph.Inlines.Add(tt);
                    }
                    row.Cells.Add(new TableCell(labelParagraph).ApplyBorder());
                }

                rows.Rows.Add(row);
            });
            rows.Rows.Add(totalRow);

        }

        /// <summary>
        /// Builds the per-product table; unlike the category table it is always printed, because
        /// crate and unit counts can be shown without weight or percent.
        /// </summary>
        private void BuildTotals(FlowDocument doc, StockTransactionTotalWrapper totalWrapper, List<StockTransactionTotalWrapper> transactions)
        {
            Table dTable = new Table();
            doc.Blocks.Add(dTable);
            dTable.CellSpacing = 0;
            dTable.Columns.Add(new TableColumn());
            // The weight column, and the matching header, total and row cells, exist only when
            // weight or percentage is shown, keeping every row the same width.
            if(this.model.ShowWeight || this.model.ShowProductPercent)
                dTable.Columns.Add(new TableColumn());
            

            var rows = new TableRowGroup();
            dTable.RowGroups.Add(rows);
            var headerRow = new TableRow();
            headerRow.Cells.Add(new TableCell(new Paragraph(new Run("Customer"))) { ColumnSpan = 2 }.ApplyFirstColumnHeaderBorder());
            if (this.model.ShowWeight || this.model.ShowProductPercent)
                headerRow.Cells.Add(new TableCell(new Paragraph(new Run("Weight"))).ApplyHeaderBorder());

            var totalRow = new TableRow();
            totalRow.Cells.Add(new TableCell(new Paragraph(new Run("Total"))) { ColumnSpan = 2 }.ApplyFirstColumnBorder());
            
            if (this.model.ShowWeight || this.model.ShowProductPercent)
                totalRow.Cells.Add(new TableCell(new Paragraph(new Run(this.model.ShowWeight ? totalWrapper.StockTransactionTotal.Weight.ToWeightString() : ""))).ApplyBorder());

            // Products are grouped by both name and id, so one product spread over several total
            // entries becomes a single column.
            var products = totalWrapper.StockTransactionTotal.ProductTotals.GroupBy(pt => new { ProductName = pt.ProductName, ProductGuid = pt.ProductGuid });
            foreach (var product in products)
            {
                dTable.Columns.Add(new TableColumn());
                headerRow.Cells.Add(new TableCell(new Paragraph(new Run(product.Key.ProductName))).ApplyHeaderBorder());
                // The largest crate size in the group is used for the whole column; a size of 1 or
                // less means the product is counted in plain units.
                int crateSize = product.Max(pt => pt.CrateSize);

                List<Inline> txts = new List<Inline>();
                if (this.model.ShowCrates)
                {
                    // With crates, the summed quantity is divided by the crate size and shown with
                    // its size, for example 120 units in crates of 12 print as "10 x 12".
                    if(crateSize>1)
                        txts.Add(new Run(string.Format("{0:0.#} x {1}", product.Sum(t => t.Quantity) / crateSize, crateSize)));
                    else    
                        txts.Add(new Run(product.Sum(t => t.Quantity).ToString()));
                }
                if (this.model.ShowUnits)
                {
                    // Units are skipped when crates are shown with size 1 or less, since the crate
                    // line already printed the plain quantity and would repeat it.
                    if (!this.model.ShowCrates || crateSize>1)
                    {
                        if (txts.Count > 0)
                        {
                            txts.Add(new LineBreak());
                        }
                        txts.Add(new Run(product.Sum(t => t.Quantity).ToString()));
                    }
                }
                if (this.model.ShowWeight)
                {
                    if (txts.Count > 0)
                    {
                        txts.Add(new LineBreak());
                    }
                    txts.Add(new Run(product.Sum(t => t.Weight).ToWeightString()));
                }
                if (this.model.ShowProductPercent)
                {
                    if (txts.Count > 0)
                    {
                        txts.Add(new LineBreak());
                    }
                    // Product percentages are summed across the group's entries, unlike the
                    // contact column, which derives its share from weights.
                    txts.Add(new Run(product.Sum(t => t.Percentage).ToPercentageString()));
                }
                var pgraph = new Paragraph(){ KeepTogether= true };
                foreach (var tt in txts)
                {
                    pgraph.Inlines.Add(tt);
                }
                // A cell with every figure option off still gets an empty run so the paragraph is
                // not left without inlines.
                if(txts.Count==0)
                    pgraph.Inlines.Add(new Run(""));
                totalRow.Cells.Add(new TableCell(pgraph).ApplyBorder());
            }
            rows.Rows.Add(headerRow);

            transactions.ForEach((StockTransactionTotalWrapper st) =>
            {
                var total = st.StockTransactionTotal;
                if(st==totalWrapper)
                    return;

                var row = new TableRow();
                row.Cells.Add(new TableCell(new Paragraph(new Run(total.Contact == null ? "" : total.Contact.Name)) { KeepTogether = true }) { ColumnSpan = 2 }.ApplyFirstColumnBorder());

                List<Inline> txts = new List<Inline>();
                if (this.model.ShowWeight)
                {
                    txts.Add(new Run(total.Weight.ToWeightString()));
                }
                if (this.model.ShowProductPercent)
                {
                    if (txts.Count > 0)
                    {
                        txts.Add(new LineBreak());
                    }
                    txts.Add(new Run(total.Weight.AsPercentage(totalWrapper.StockTransactionTotal.Weight)));
                }
                // The weight cell is added only when it has text, which happens exactly when
                // weight or percent is on, matching the optional weight column above.
                if (txts.Count > 0)
                {
                    var pgraph = new Paragraph() { KeepTogether = true };
                    foreach (var tt in txts)
                    {
                        pgraph.Inlines.Add(tt);
                    }
                    row.Cells.Add(new TableCell(pgraph).ApplyBorder());
                }


                // Iterates the overall product groups so contact cells line up with the header
                // columns built from the overall totals.
                foreach (var totalProduct in products)
                {
                    // A contact's entries are matched on product id only, collecting every entry
                    // for that product before summing.
                    var productTotals = total.ProductTotals.Where(p => p.ProductGuid == totalProduct.Key.ProductGuid).ToList();

                    // The crate size comes from the overall group, not the contact's entries, so
                    // every row divides by the same size as the column total.
                    int crateSize = totalProduct.Max(p => p.CrateSize);

                    if (!productTotals.Any())
                    {
                        // An empty cell keeps column alignment when this contact has no entry for
                        // the product.
                        row.Cells.Add(new TableCell(new Paragraph(new Run(""))).ApplyBorder());
                        continue;
                    }

                    List<Inline> textElements = new List<Inline>();
                    if (this.model.ShowCrates)
                    {
                        if (crateSize > 1)
                            textElements.Add(new Run(string.Format("{0:0.#} x {1}", productTotals.Sum(tt => tt.Quantity) / crateSize, crateSize)));
                        else
                            textElements.Add(new Run(productTotals.Sum(tt => tt.Quantity).ToString()));
                    }
                    if (this.model.ShowUnits)
                    {
                        if (!this.model.ShowCrates || crateSize > 1)
                        {
                            if (textElements.Count > 0)
                            {
                                textElements.Add(new LineBreak());
                            }
                            textElements.Add(new Run(productTotals.Sum(tt => tt.Quantity).ToString()));
                        }
                    }
                    if (this.model.ShowWeight)
                    {
                        if (textElements.Count > 0)
                        {
                            textElements.Add(new LineBreak());
                        }
                        textElements.Add(new Run(productTotals.Sum(tt => tt.Weight).ToWeightString()));
                    }
                    if (this.model.ShowProductPercent)
                    {
                        if (textElements.Count > 0)
                        {
                            textElements.Add(new LineBreak());
                        }
                        textElements.Add(new Run(productTotals.Sum(tt => tt.Percentage).ToPercentageString()));
                    }
                    var pgraph = new Paragraph() { KeepTogether = true };
                    foreach (var tt in textElements)
                    {
                        pgraph.Inlines.Add(tt);
                    }
                    if (textElements.Count == 0)
                        pgraph.Inlines.Add(new Run(""));
                    row.Cells.Add(new TableCell(pgraph).ApplyBorder());
                }
                
                rows.Rows.Add(row);
            });
            // The total row goes last, below all contact rows, even though it was filled while the
            // header was built.
            rows.Rows.Add(totalRow);

        }
    }
}
