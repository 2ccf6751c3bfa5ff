/*
 * Turns a sequence of pay records into a printable WPF FlowDocument that holds one payslip per
 * record. Build wraps each slip in a single-column table and stacks a header block into it. It
 * then adds either a picking table, when the record's TotalWeight is positive, or a plain details
 * table. Depending on the print options, it also adds a daily time block and a totals strip. Each
 * private builder returns a self-contained Block whose cells all come from AddParagraph and are
 * styled with the border extension methods. Farm name, currency and weight unit are read from
 * FarmConfiguration on every call.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Entities;

namespace ValreTra.FarmManager.Picking
{
    /// <summary>
    /// Holds no state. Every call creates new WPF elements, so a returned document is never shared
    /// between calls.
    /// </summary>
    public static class PayslipPrinter
    {
        /// <summary>
        /// Enumerates recordDatas once, in order, and an empty sequence gives an empty document.
        /// The start and end dates are printed only when payPeriod is null. The result is a WPF
        /// DispatcherObject, so it belongs to the thread that called Build.
        /// </summary>
        public static FlowDocument Build(IEnumerable<PayRecordData> recordDatas, DateTime start, DateTime end, PayPeriodData payPeriod, PayslipPrintOptions options)
        {
            // A FontSize of zero or less falls back to 14, so 0 or -2 give 14 and 12 stays 12.
            // Runs made by AddParagraph set their own size, which overrides this inherited value.
            var document = new FlowDocument {FontSize = options.FontSize <= 0 ? 14 : options.FontSize, ColumnGap = 0, PagePadding = new Thickness(50)};

            // Marks the first slip, so that only slips after it can be given a page break.
            var isFirst = true;
            foreach (var payRecordData in recordDatas)
            {
                // Each slip is a one-column table placed in a Figure, which is anchored in its own
                // Paragraph. KeepTogether on that paragraph asks the paginator not to split the
                // slip across pages.
                var table = new Table();
                var paragraph = new Paragraph();
                paragraph.KeepTogether = true;
                var figure = new Figure();
                figure.Blocks.Add(table);
                paragraph.Inlines.Add(figure);
                document.Blocks.Add(paragraph);

                // Uses a single row group, where each section of the slip is one row holding one
                // cell.
                var rowGroup = new TableRowGroup();
                table.RowGroups.Add(rowGroup);

                var row = new TableRow();
                var cell = new TableCell();
                row.Cells.Add(cell);
                rowGroup.Rows.Add(row);
                // The header is always the first row, before any pay detail.
                cell.Blocks.Add(BuildHeader(payPeriod, start, end, payRecordData));

                row = new TableRow();
                cell = new TableCell();
                row.Cells.Add(cell);
                rowGroup.Rows.Add(row);
                // Picks the layout. A positive TotalWeight, for example 120, selects the picking
                // table with units, weight and percent columns. Null or zero (GetValueOrDefault
                // gives 0) selects the details table.
                cell.Blocks.Add(payRecordData.TotalWeight.GetValueOrDefault() > 0 ? BuildPickingTable(payRecordData, options) : BuildDetailsTable(payRecordData));

                if (options.ShowTime)
                {
                    // The row is added before the time block is known. When BuildTimeTable returns
                    // null, the slip keeps an empty row here.
                    row = new TableRow();
                    cell = new TableCell();
                    row.Cells.Add(cell);
                    rowGroup.Rows.Add(row);

                    // Returns null when the record has no time entries.
                    var time = BuildTimeTable(payRecordData);
                    if (time != null)
                    {
                        cell.Blocks.Add(time);
                    }
                }

                if (options.ShowTotals)
                {
                    // The totals strip is always the last row when it is shown.
                    row = new TableRow();
                    cell = new TableCell();
                    row.Cells.Add(cell);
                    rowGroup.Rows.Add(row);
                    cell.Blocks.Add(BuildTotals(payRecordData, options));
                }

                // BreakPageBefore on every slip after the first makes each one start a page. The
                // first slip is left alone because nothing comes before it.
                if (options.KeepOnePerPage && !isFirst)
                {
                    paragraph.BreakPageBefore = true;
                }
                isFirst = false;
            }
            return document;
        }

        /// <summary>
        /// Builds a two-row strip, with labels in row1 and values in row2. They are added in
        /// matching pairs, so each label sits directly above its value. Total (ActualPay) is always
        /// present. The other columns follow the option flags in a fixed order: Calculated,
        /// Variance, Rate, then weight per hour. For example, with only ShowVariance set, the strip
        /// has two columns, Total and Variance.
        /// </summary>
        private static Block BuildTotals(PayRecordData payRecordData, PayslipPrintOptions options)
        {
            var table = new Table();
            table.CellSpacing = 0;

            var rowGroup = new TableRowGroup();
            table.RowGroups.Add(rowGroup);

            var row1 = new TableRow();
            rowGroup.Rows.Add(row1);

            var row2 = new TableRow();
            rowGroup.Rows.Add(row2);

            row1.Cells.Add(AddParagraph("Total").SetHeaderBorder());
            row2.Cells.Add(AddParagraph(payRecordData.ActualPay.ToPrintCurrencyString()));

            if (options.ShowCalculatedPay)
            {
                row1.Cells.Add(AddParagraph("Calculated").SetHeaderBorder());
                // The Calculated column shows the record's Target amount.
                row2.Cells.Add(AddParagraph(payRecordData.Target.ToPrintCurrencyString()));
            }

            if (options.ShowVariance)
            {
                // A null Variance prints as zero rather than leaving the cell blank.
                var variance = payRecordData.Variance.GetValueOrDefault();
                row1.Cells.Add(AddParagraph("Variance").SetHeaderBorder());
                row2.Cells.Add(AddParagraph(variance.ToPrintCurrencyString()));
            }


            if (options.ShowHourlyPayRate)
            {
                row1.Cells.Add(AddParagraph("Rate").SetHeaderBorder());
                // A null ValuePerHour prints as zero.
                row2.Cells.Add(AddParagraph(payRecordData.ValuePerHour.GetValueOrDefault().ToPrintCurrencyString()));
            }

            if (options.ShowHourlyPickRate)
            {
                row1.Cells.Add(AddParagraph(FarmConfiguration.WeightUnit + "/hr").SetHeaderBorder());
                // The format "N1" gives one decimal place with group separators from the current
                // culture, so 1234.56 prints as "1,234.6" under en-US.
                row2.Cells.Add(AddParagraph(payRecordData.WeightPerHour.GetValueOrDefault().ToString("N1")));
            }

            return table;
        }
        /// <summary>
        /// Creates every cell the builders use. Text that is null, empty or only whitespace gives a
        /// paragraph with no Run, which is how blank header and padding cells are made from both "
        /// " and string.Empty. Runs get size 14 unless fontSize is given, and weight sets boldness.
        /// columnSpan lets a cell cover several grid columns. align is set on the cell, so it
        /// applies to the paragraph inside.
        /// </summary>
        private static TableCell AddParagraph(string text, FontWeight? weight = null, int columnSpan = 1, double? fontSize = null , TextAlignment? align = null)
        {
            var tableCell = new TableCell();
            tableCell.ColumnSpan = columnSpan;
            var paragraph = new Paragraph();
            if (!string.IsNullOrWhiteSpace(text))
            {
                var run = new Run(string.IsNullOrEmpty(text) ? " " : text);
                // The size is set on the Run itself, so it wins over the size inherited from the
                // document or the cell.
                run.FontSize = 14;
                if (weight.HasValue)
                {
                    run.FontWeight = weight.Value;
                }
                if (fontSize.HasValue)
                {
                    run.FontSize = fontSize.Value;
                }
                paragraph.Inlines.Add(run);
            }
            if (align.HasValue)
            {
                tableCell.TextAlignment = align.Value;
            }
            tableCell.Blocks.Add(paragraph);
            return tableCell;
        }
        /// <summary>
        /// Returns null for an empty Time list, so Build can leave its row empty. Otherwise it
        /// returns a Section holding two tables. The first is a grid of per-entry times, seven per
        /// row. The second is a summary of basic, overtime and total time.
        /// </summary>
        private static Block BuildTimeTable(PayRecordData payRecordData)
        {
            if (payRecordData.Time.Count == 0)
            {
                return null;
            }

            var section = new Section();
            
            var table = new Table();
            table.CellSpacing = 0;
            section.Blocks.Add(table);

            var rowGroup = new TableRowGroup();
            table.RowGroups.Add(rowGroup);

            var row1 = new TableRow();
            rowGroup.Rows.Add(row1);

            var row2 = new TableRow();
            rowGroup.Rows.Add(row2);

            // index counts the entries in the current value row, and addDates stays true only for
            // the first seven. With 10 entries, row1 gets 7 day names, the first value row gets 7
            // times, and a new row gets the remaining 3 under the first week's day names.
            var index = 0;
            var addDates = true;
            foreach (var time in payRecordData.Time)
            {
                if (addDates)
                {
                    // The format "ddd " gives the culture's abbreviated day name with a trailing
                    // space, for example "Mon ".
                    row1.Cells.Add(AddParagraph(time.Date.ToString("ddd ")));
                }
                row2.Cells.Add(AddParagraph(time.Minutes.TimespanToString(false)));

                index++;
                if (index == 7)
                {
                    addDates = false;
                    index = 0;
                    // Starts a fresh value row after every seventh entry. Day labels are not
                    // repeated, so later rows line up under the first row's names.
                    row2 = new TableRow();
                    rowGroup.Rows.Add(row2);
                }
            }

            // Uses a separate table, so the three summary columns do not share the per-day grid's
            // column widths.
            var table2 = new Table();
            table2.CellSpacing = 0;

            rowGroup = new TableRowGroup();
            table2.RowGroups.Add(rowGroup);
            section.Blocks.Add(table2);

            var row3 = new TableRow();
            rowGroup.Rows.Add(row3);

            var row4 = new TableRow();
            rowGroup.Rows.Add(row4);

            row3.Cells.Add(AddParagraph("Basic Time").SetHeaderBorder());
            row3.Cells.Add(AddParagraph("Overtime").SetHeaderBorder());
            row3.Cells.Add(AddParagraph("Total Time").SetHeaderBorder());

            // The summary values come from the record-level Minutes, OvertimeMinutes and
            // TotalMinutes. They are not summed from the daily entries above.
            row4.Cells.Add(AddParagraph(payRecordData.Minutes.TimespanToString()));
            row4.Cells.Add(AddParagraph(payRecordData.OvertimeMinutes.TimespanToString()));
            row4.Cells.Add(AddParagraph(payRecordData.TotalMinutes.TimespanToString()));

            return section;
        }
        /// <summary>
        /// Used when TotalWeight is not positive. Columns are description, value, and optional
        /// bonus and statutory. Whether those optional columns appear is decided once from the
        /// record totals, so the header, detail and total rows all add the same number of cells.
        /// </summary>
        private static Block BuildDetailsTable(PayRecordData payRecordData)
        {
            // A null or zero record BonusValue hides the whole bonus column, even if individual
            // details carry bonus amounts. The statutory column works the same way.
            var withBonus = payRecordData.BonusValue.GetValueOrDefault() > 0;
            var withStatutory = payRecordData.StatutoryValue.GetValueOrDefault() > 0;

            var table = new Table();
            table.CellSpacing = 0;

            var rowGroup = new TableRowGroup();
            table.RowGroups.Add(rowGroup);

            var row = new TableRow();
            rowGroup.Rows.Add(row);
            // " " counts as whitespace, so this makes an empty header cell over the description
            // column.
            row.Cells.Add(AddParagraph(" ").SetHeaderBorder());
            row.Cells.Add(AddParagraph(FarmConfiguration.Currency.ToCurrencyString()).SetHeaderBorder());
            if (withBonus)
            {
                row.Cells.Add(AddParagraph($"Bonus {FarmConfiguration.Currency.ToCurrencyString()}").SetHeaderBorder());
            }
            if (withStatutory)
            {
                row.Cells.Add(AddParagraph($"Statutory {FarmConfiguration.Currency.ToCurrencyString()}").SetHeaderBorder());
            }
            
            // Writes one row per detail, in the order Details yields them.
            foreach (var details in payRecordData.Details)
            {
                var rowX = new TableRow();
                rowGroup.Rows.Add(rowX);
                rowX.Cells.Add(AddParagraph(details.Description));
                rowX.Cells.Add(AddParagraph(details.Value.ToPrintCurrencyString()));
                if (withBonus)
                {
                    rowX.Cells.Add(AddParagraph(details.BonusValue.ToPrintCurrencyString()));
                }
                if (withStatutory)
                {
                    rowX.Cells.Add(AddParagraph(details.StatutoryValue.ToPrintCurrencyString()));
                }
            }

            var row2 = new TableRow();
            rowGroup.Rows.Add(row2);
            // The Total row is bold and boxed with rules above and below. It shows the record's
            // Value, Bonus and Statutory totals.
            row2.Cells.Add(AddParagraph("Total", FontWeights.Bold).SetTotalBorder());
            row2.Cells.Add(AddParagraph(payRecordData.Value.ToPrintCurrencyString()).SetTotalBorder());
            if (withBonus)
            {
                row2.Cells.Add(AddParagraph(payRecordData.BonusValue.ToPrintCurrencyString()).SetTotalBorder());
            }
            if (withStatutory)
            {
                row2.Cells.Add(AddParagraph(payRecordData.StatutoryValue.ToPrintCurrencyString()).SetTotalBorder());
            }

            // A positive TopUp adds a "Top up" row showing TopUp, followed by the final currency
            // total showing ActualPay. With TopUp 15 there are three rows after the details:
            // Total, Top up and Total. With TopUp null or 0, the Top up row is omitted.
            if (payRecordData.TopUp.GetValueOrDefault()>0)
            {
                row2 = new TableRow();
                rowGroup.Rows.Add(row2);
                // The label uses a single-width cell, matching the header. The header
                // and detail rows in this table use single-width first cells.
                row2.Cells.Add(AddParagraph("Top up", FontWeights.Bold, 1).SetBottomBorder());
                row2.Cells.Add(AddParagraph(payRecordData.TopUp.ToPrintCurrencyString()).SetBottomBorder());
                if (withBonus)
                {
                    // Empty padding cells keep this row at the header's cell count, so the grid
                    // columns stay aligned.
                    row2.Cells.Add(AddParagraph(string.Empty).SetBottomBorder());
                }
                if (withStatutory)
                {
                    row2.Cells.Add(AddParagraph(string.Empty).SetBottomBorder());
                }

                row2 = new TableRow();
                rowGroup.Rows.Add(row2);
                // The final payable figure is ActualPay, not the Value total shown above it.
                row2.Cells.Add(AddParagraph("Total " + FarmConfiguration.Currency.ToCurrencyString(), FontWeights.Bold, 1).SetBottomBorder());
                row2.Cells.Add(AddParagraph(payRecordData.ActualPay.ToPrintCurrencyString()).SetBottomBorder());
                if (withBonus)
                {
                    row2.Cells.Add(AddParagraph(string.Empty).SetBottomBorder());
                }
                if (withStatutory)
                {
                    row2.Cells.Add(AddParagraph(string.Empty).SetBottomBorder());
                }
            }
            else
            {
                // Without a top-up, only the final currency total follows the Total row, padded
                // the same way.
                row2 = new TableRow();
                rowGroup.Rows.Add(row2);
                row2.Cells.Add(AddParagraph("Total " + FarmConfiguration.Currency.ToCurrencyString(), FontWeights.Bold, 1).SetBottomBorder());
                row2.Cells.Add(AddParagraph(payRecordData.ActualPay.ToPrintCurrencyString()).SetBottomBorder());
                if (withBonus)
                {
                    row2.Cells.Add(AddParagraph(string.Empty).SetBottomBorder());
                }
                if (withStatutory)
                {
                    row2.Cells.Add(AddParagraph(string.Empty).SetBottomBorder());
                }
            }
            return table;
        }

        /// <summary>
        /// Used only when TotalWeight is positive. Every row adds cells in the same order:
        /// description spanning two columns, units, weight, percent, value, bonus, statutory.
        /// Units, weight and percent follow ShowUnits, ShowWeight and ShowPercent. Bonus and
        /// statutory follow the record totals, as in the details layout.
        /// </summary>
        private static Block BuildPickingTable(PayRecordData payRecordData, PayslipPrintOptions options)
        {
            var withBonus = payRecordData.BonusValue.GetValueOrDefault() > 0;
            var withStatutory = payRecordData.StatutoryValue.GetValueOrDefault() > 0;

            var table = new Table();
            table.CellSpacing = 0;

            var rowGroup = new TableRowGroup();
            table.RowGroups.Add(rowGroup);

            var row = new TableRow();
            rowGroup.Rows.Add(row);
            // The header's first cell spans two columns to match the two-column description cells
            // in the detail and total rows.
            row.Cells.Add(AddParagraph(" ", columnSpan:2).SetHeaderBorder());
            if (options.ShowUnits)
            {
                row.Cells.Add(AddParagraph("Units").SetHeaderBorder());
            }
            if (options.ShowWeight)
            {
                row.Cells.Add(AddParagraph(FarmConfiguration.WeightUnit.ToString()).SetHeaderBorder());
            }
            if (options.ShowPercent)
            {
                row.Cells.Add(AddParagraph("% of " + FarmConfiguration.WeightUnit + "'s").SetHeaderBorder());
            }
            row.Cells.Add(AddParagraph(FarmConfiguration.Currency.ToCurrencyString()).SetHeaderBorder());
            if (withBonus)
            {
                row.Cells.Add(AddParagraph($"Bonus {FarmConfiguration.Currency.ToCurrencyString()}").SetHeaderBorder());
            }
            if (withStatutory)
            {
                row.Cells.Add(AddParagraph($"Statutory {FarmConfiguration.Currency.ToCurrencyString()}").SetHeaderBorder());
            }

            foreach (var details in payRecordData.Details)
            {
                var rowX = new TableRow();
                rowX.Cells.Add(AddParagraph(details.Description, columnSpan:2));
                if (options.ShowUnits)
                {
                    // A null Quantity leaves the units cell blank instead of printing a value.
                    rowX.Cells.Add(AddParagraph(details.Quantity.HasValue ? details.Quantity.ToString() : string.Empty));
                }
                if (options.ShowWeight)
                {
                    rowX.Cells.Add(AddParagraph(details.Weight.ToWeightString()));
                }
                if (options.ShowPercent)
                {
                    // Each weight is shown against the record's TotalWeight, which Build has
                    // already checked is positive. A detail weight of 30 out of 120 is a quarter
                    // of the total, and AsPercentage produces the printed text. A null weight
                    // leaves the cell blank.
                    rowX.Cells.Add(AddParagraph(details.Weight.HasValue ? details.Weight.GetValueOrDefault().AsPercentage(payRecordData.TotalWeight.GetValueOrDefault()) : string.Empty));
                }
                rowX.Cells.Add(AddParagraph(details.Value.ToPrintCurrencyString()));
                if (withBonus)
                {
                    rowX.Cells.Add(AddParagraph(details.BonusValue.ToPrintCurrencyString()));
                }
                if (withStatutory)
                {
                    rowX.Cells.Add(AddParagraph(details.StatutoryValue.ToPrintCurrencyString()));
                }
                // The row is appended after its cells are filled. Rows still appear in the order
                // of Details.
                rowGroup.Rows.Add(rowX);
            }

            var row2 = new TableRow();
            rowGroup.Rows.Add(row2);
            // Spans two columns, like the header and detail description cells, so the value
            // columns line up.
            row2.Cells.Add(AddParagraph("Total", FontWeights.Bold, 2).SetTotalBorder());
            if (options.ShowUnits)
            {
                row2.Cells.Add(AddParagraph(string.Empty).SetTotalBorder());
            }
            if (options.ShowWeight)
            {
                // The total weight cell shows the record's Weight. The units and percent cells
                // stay blank in this row.
                row2.Cells.Add(AddParagraph(payRecordData.Weight.ToWeightString()).SetTotalBorder());
            }
            if (options.ShowPercent)
            {
                row2.Cells.Add(AddParagraph(string.Empty).SetTotalBorder());
            }
            row2.Cells.Add(AddParagraph(payRecordData.Value.ToPrintCurrencyString()).SetTotalBorder());
            if (withBonus)
            {
                row2.Cells.Add(AddParagraph(payRecordData.BonusValue.ToPrintCurrencyString()).SetTotalBorder());
            }
            if (withStatutory)
            {
                row2.Cells.Add(AddParagraph(payRecordData.StatutoryValue.ToPrintCurrencyString()).SetTotalBorder());
            }

            // Applies the same top-up rule as the details layout. The extra blank cells for units,
            // weight and percent keep TopUp and ActualPay under the currency column.
            if (payRecordData.TopUp.GetValueOrDefault()>0)
            {
                row2 = new TableRow();
                rowGroup.Rows.Add(row2);
                // Bold label spanning two columns, matching the description column.
                row2.Cells.Add(AddParagraph("Top up", FontWeights.Bold, 2).SetBottomBorder());
                if (options.ShowUnits)
                {
                    row2.Cells.Add(AddParagraph(string.Empty).SetBottomBorder());
                }
                if (options.ShowWeight)
                {
                    row2.Cells.Add(AddParagraph(string.Empty).SetBottomBorder());
                }
                if (options.ShowPercent)
                {
                    row2.Cells.Add(AddParagraph(string.Empty).SetBottomBorder());
                }
                row2.Cells.Add(AddParagraph(payRecordData.TopUp.ToPrintCurrencyString()).SetBottomBorder());
                if (withBonus)
                {
                    row2.Cells.Add(AddParagraph(string.Empty).SetBottomBorder());
                }
                if (withStatutory)
                {
                    row2.Cells.Add(AddParagraph(string.Empty).SetBottomBorder());
                }

                row2 = new TableRow();
                rowGroup.Rows.Add(row2);
                // The final payable total, showing ActualPay.
                row2.Cells.Add(AddParagraph("Total " + FarmConfiguration.Currency.ToCurrencyString(), FontWeights.Bold, 2).SetBottomBorder());
                if (options.ShowUnits)
                {
                    row2.Cells.Add(AddParagraph(string.Empty).SetBottomBorder());
                }
                if (options.ShowWeight)
                {
                    row2.Cells.Add(AddParagraph(string.Empty).SetBottomBorder());
                }
                if (options.ShowPercent)
                {
                    row2.Cells.Add(AddParagraph(string.Empty).SetBottomBorder());
                }
                row2.Cells.Add(AddParagraph(payRecordData.ActualPay.ToPrintCurrencyString()).SetBottomBorder());
                if (withBonus)
                {
                    row2.Cells.Add(AddParagraph(string.Empty).SetBottomBorder());
                }
                if (withStatutory)
                {
                    row2.Cells.Add(AddParagraph(string.Empty).SetBottomBorder());
                }
            }
            else
            {
                row2 = new TableRow();
                rowGroup.Rows.Add(row2);
                // Without a top-up, only this final ActualPay row follows Total.
                row2.Cells.Add(AddParagraph("Total " + FarmConfiguration.Currency.ToCurrencyString(), FontWeights.Bold, 2).SetBottomBorder());
                if (options.ShowUnits)
                {
                    row2.Cells.Add(AddParagraph(string.Empty).SetBottomBorder());
                }
                if (options.ShowWeight)
                {
                    row2.Cells.Add(AddParagraph(string.Empty).SetBottomBorder());
                }
                if (options.ShowPercent)
                {
                    row2.Cells.Add(AddParagraph(string.Empty).SetBottomBorder());
                }
                row2.Cells.Add(AddParagraph(payRecordData.ActualPay.ToPrintCurrencyString()).SetBottomBorder());
                if (withBonus)
                {
                    row2.Cells.Add(AddParagraph(string.Empty).SetBottomBorder());
                }
                if (withStatutory)
                {
                    row2.Cells.Add(AddParagraph(string.Empty).SetBottomBorder());
                }
            }

            return table;
        }
        
        /// <summary>
        /// Builds a two-by-two header. With a pay period, its week/year and its own start and end
        /// dates are printed right-aligned, and the start and end arguments are ignored. Without
        /// one, the passed dates are printed with default alignment. The second row shows sticker
        /// and name, with the reference period on the right when a period exists.
        /// </summary>
        private static Block BuildHeader(PayPeriodData payPeriod, DateTime start, DateTime end, PayRecordData payRecordData)
        {
            var table = new Table();
            table.CellSpacing = 0;

            var rowGroup = new TableRowGroup();
            table.RowGroups.Add(rowGroup);

            var row = new TableRow();
            rowGroup.Rows.Add(row);
            // Bold farm title at size 16, larger than the 14 used for body runs.
            row.Cells.Add(AddParagraph(FarmConfiguration.Name + " Payslip", FontWeights.Bold, 1, 16));
            if (payPeriod == null)
            {
                // ToShortDateString formats the dates in the current culture.
                row.Cells.Add(AddParagraph($"Dates: {start.ToShortDateString()} - {end.ToShortDateString()}", fontSize: 16));
            }
            else
            {
                row.Cells.Add(AddParagraph($"{payPeriod.Week}/{payPeriod.Year} Dates: {payPeriod.StartDate.ToShortDateString()} - {payPeriod.EndDate.ToShortDateString()}", fontSize: 16, align: TextAlignment.Right));
            }


            row = new TableRow();
            rowGroup.Rows.Add(row);
            // A null Sticker, Forename or Surname interpolates as empty text, leaving only the
            // separating spaces.
            row.Cells.Add(AddParagraph($"{payRecordData.Sticker} {payRecordData.Forename} {payRecordData.Surname}"));
            // Without a pay period this cell is empty, which keeps the row at two cells.
            row.Cells.Add(AddParagraph(payPeriod != null ? $"Reference Period: {payPeriod.ReferencePeriodSequence}/{payPeriod.ReferencePeriod}" : string.Empty, align: TextAlignment.Right));
            
            return table;
        }

        /// <summary>
        /// Thickness takes left, top, right, bottom, so this draws a one-unit SlateGray rule under
        /// the cell only. The same cell is returned so calls can be chained.
        /// </summary>
        private static TableCell SetHeaderBorder(this TableCell cell)
        {
            cell.BorderBrush = Brushes.SlateGray;
            cell.BorderThickness = new Thickness(0, 0, 0, 1);
            return cell;
        }

        /// <summary>
        /// Rules above and below the cell box the Total row between two lines.
        /// </summary>
        private static TableCell SetTotalBorder(this TableCell cell)
        {
            cell.BorderBrush = Brushes.SlateGray;
            cell.BorderThickness = new Thickness(0, 1, 0, 1);
            return cell;
        }

        /// <summary>
        /// Draws the same single bottom rule as SetHeaderBorder. It is applied to the top-up and
        /// final total rows.
        /// </summary>
        private static TableCell SetBottomBorder(this TableCell cell)
        {
            cell.BorderBrush = Brushes.SlateGray;
            cell.BorderThickness = new Thickness(0, 0, 0, 1);
            return cell;
        }
    }
}
