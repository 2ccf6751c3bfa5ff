/*
 * Builds a printable WPF FlowDocument of pay records: a title paragraph, then one table whose
 * header row and per-record rows are shaped by the same set of show flags. Build declares table
 * columns per flag, asks BuildHeader for the header row, adjusts the header's plain currency cell
 * so it lines up with the basic value cell, then appends one BuildRow row per record. BuildHeader
 * and BuildRow add cells in the same fixed order, so a new column has to be added to both, to the
 * column list in Build and, if it falls before the basic value position, to basicIndex.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Printing;

namespace ValreTra.FarmManager.Picking
{
    public static class PayRecordPrinter
    {
        /// <summary>
        /// Returns the document without printing it. records must not be null, since ForEach is
        /// called on it; an empty list gives a table with only the header row.
        /// </summary>
        public static FlowDocument Build(List<PayRecordData> records, DateTime fromDate, DateTime toDate, PayPeriodData payPeriodData,
            bool showOvertime, bool showTime, bool showBonus, bool showTopup, bool showReferencePeriodVariance, bool showReference,
            bool showStatutory, bool showBasicValue)
        {
            var document = new FlowDocument();
            document.FontSize = 11;

            var intro = new Paragraph();

            // When a pay period is given, the title shows its week/year and its own start and end
            // dates, and fromDate and toDate are not used.
            if (payPeriodData != null)
                intro.Inlines.Add(new Run($"{FarmConfiguration.Name} Wages  Reference Period: {payPeriodData.Week}/{payPeriodData.Year} Dates: {payPeriodData.StartDate.ToShortDateString()} - {payPeriodData.EndDate.ToShortDateString()}"));
            else
                intro.Inlines.Add(new Run($"{FarmConfiguration.Name} Wages  Dates: {fromDate.ToShortDateString()} - {toDate.ToShortDateString()}"));

            document.Blocks.Add(intro);

            var table = new Table();
            // The table is attached before its columns and rows are filled; later additions go to
            // the same object, so they still appear in the document.
            document.Blocks.Add(table);
            table.CellSpacing = 0;
            // Column declarations follow the cell order of BuildRow: identity columns, the
            // overtime pair, the time pair, basic value, bonus, statutory, total value and weight,
            // the five per-hour columns, reference period variance, topup and actual pay.
            if (showReference) table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            if (showOvertime)
            {
                table.Columns.Add(new TableColumn());
                table.Columns.Add(new TableColumn());
            }
            if (showTime)
            {
                table.Columns.Add(new TableColumn());
                table.Columns.Add(new TableColumn());
            }
            if (showBasicValue)
                table.Columns.Add(new TableColumn());
            if (showBonus) table.Columns.Add(new TableColumn());
            if (showStatutory) table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());

            // showTime adds columns in two places, matching the two hasTime blocks in BuildRow and
            // BuildHeader.
            if (showTime)
            {
                table.Columns.Add(new TableColumn());
                table.Columns.Add(new TableColumn());
                table.Columns.Add(new TableColumn());
                table.Columns.Add(new TableColumn());
                table.Columns.Add(new TableColumn());
            }

            if (showReferencePeriodVariance) table.Columns.Add(new TableColumn());
            if (showTopup) table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());

            var rows = new TableRowGroup();
            table.RowGroups.Add(rows);
            var header = BuildHeader(showOvertime, showTime, showBonus, showTopup, showReferencePeriodVariance, showReference, showStatutory);
            // Header position of the plain currency cell that BuildHeader adds when bonus or
            // statutory is shown. The identity part of the header is two cells with a reference
            // (Reference plus the blank spanning cell) and one cell without, followed by two cells
            // each for overtime and time. Example: reference on, overtime off, time on gives 2 + 0
            // + 2 = 4.
            int basicIndex = (showReference ? 2 : 1) + (showOvertime ? 2 : 0) + (showTime ? 2 : 0);
            // Only two flag combinations need a change: basic value on with bonus and statutory
            // both off inserts the heading at basicIndex, and basic value off with either on
            // removes the heading that BuildHeader added. In the other two combinations the header
            // already matches the rows.
            if (showBasicValue && !(showBonus || showStatutory))
                header.Cells.Insert(basicIndex, new TableCell(new Paragraph(new Run(FarmConfiguration.Currency.ToCurrencyString()))).ApplyHeaderBorder());
            else if (!showBasicValue && (showBonus || showStatutory))
                header.Cells.RemoveAt(basicIndex);
            // The header is added first, so it is the top row of the table's only row group.
            rows.Rows.Add(header);
            // Rows keep the order of the records list; nothing here sorts them or adds a totals
            // row.
            records.ForEach((PayRecordData pr) =>
                rows.Rows.Add(BuildRow(pr, showOvertime, showTime, showBonus, showTopup, showReferencePeriodVariance, showReference, showStatutory, showBasicValue)));
            return document;
        }

        #region private

        /// <summary>
        /// Builds one data row. The flags must be the same ones passed to BuildHeader, or cells
        /// shift under the wrong headings. The first cell in the row gets the first-column border
        /// and every later cell the normal border.
        /// </summary>
        private static TableRow BuildRow(PayRecordData pr, bool hasOvertime, bool hasTime, bool hasBonus, bool hasTopup, bool hasReferencePeriodVariance,
            bool hasReference, bool hasStatutory, bool showBasicValue)
        {
            var row = new TableRow();

            if (hasReference)
            {
                // The reference is printed as is, and the name cell beside it spans two columns to
                // sit under the blank two-column heading.
                row.Cells.Add(new TableCell(new Paragraph(new Run(pr.Reference))).ApplyFirstColumnBorder());

                row.Cells.Add(new TableCell(new Paragraph(new Run($"{pr.Sticker} {pr.Forename} {pr.Surname}")) { KeepTogether = true })
                { FontWeight = FontWeights.Bold, ColumnSpan = 2 }
                .ApplyBorder());
            }
            else
            {
                // KeepTogether stops the name paragraph from being split across a page break.
                row.Cells.Add(new TableCell(new Paragraph(new Run($"{pr.Sticker} {pr.Forename} {pr.Surname}")) { KeepTogether = true })
                { FontWeight = FontWeights.Bold, ColumnSpan = 2 }
                .ApplyFirstColumnBorder());
            }

            if (hasOvertime)
            {
                // Minutes and OvertimeMinutes are shown through TimespanToString, under the Time
                // and Overtime headings.
                row.Cells.Add(new TableCell(new Paragraph(new Run(pr.Minutes.TimespanToString()))).ApplyBorder());
                row.Cells.Add(new TableCell(new Paragraph(new Run(pr.OvertimeMinutes.TimespanToString()))).ApplyBorder());
            }

            if (hasTime)
            {
                row.Cells.Add(new TableCell(new Paragraph(new Run(pr.TotalMinutes.TimespanToString()))).ApplyBorder());
                // A null DecimalHours prints a single space in place of a number.
                row.Cells.Add(new TableCell(new Paragraph(new Run(pr.DecimalHours?.ToString() ?? " "))).ApplyBorder());
            }

            // BuildHeader fills this position when bonus or statutory is shown; Build then
            // adjusts the header so that this position follows showBasicValue.
            if (showBasicValue)
                row.Cells.Add(new TableCell(new Paragraph(new Run(pr.Value.ToPrintCurrencyString(2)))).ApplyBorder());

            if (hasBonus)
                row.Cells.Add(new TableCell(new Paragraph(new Run(pr.BonusValue.ToPrintCurrencyString(2)))).ApplyBorder());

            if (hasStatutory)
                row.Cells.Add(new TableCell(new Paragraph(new Run(pr.StatutoryValue.ToPrintCurrencyString(2)))).ApplyBorder());

            // Total value and total weight appear in every row, whatever the flags.
            row.Cells.Add(new TableCell(new Paragraph(new Run(pr.TotalValue.ToPrintCurrencyString(2)))).ApplyBorder());
            row.Cells.Add(new TableCell(new Paragraph(new Run(pr.TotalWeight.ToWeightString()))).ApplyBorder());

            if (hasTime)
            {
                row.Cells.Add(new TableCell(new Paragraph(new Run(pr.WeightPerHour.ToWeightString()))).ApplyBorder());
                // Value per hour is formatted with 4 as the argument, where the other currency
                // cells use 2.
                row.Cells.Add(new TableCell(new Paragraph(new Run(pr.ValuePerHour.ToPrintCurrencyString(4)))).ApplyBorder());
                row.Cells.Add(new TableCell(new Paragraph(new Run(pr.Target.ToPrintCurrencyString(2)))).ApplyBorder());
                // Both variance cells turn red when Variance is negative; the per-hour cell also
                // follows the sign of Variance, not of VariancePerHour.
                row.Cells.Add(new TableCell(new Paragraph(new Run(pr.Variance.ToPrintCurrencyString(2)))) { Foreground = pr.Variance < 0 ? Brushes.Red : Brushes.Black }.ApplyBorder());
                row.Cells.Add(new TableCell(new Paragraph(new Run(pr.VariancePerHour.ToPrintCurrencyString(2)))) { Foreground = pr.Variance < 0 ? Brushes.Red : Brushes.Black }.ApplyBorder());
            }

            if (hasReferencePeriodVariance)
                row.Cells.Add(new TableCell(new Paragraph(new Run(pr.PayPeriodTotal.ToPrintCurrencyString(2)))) { Foreground = pr.PayPeriodTotal < 0 ? Brushes.Red : Brushes.Black }.ApplyBorder());

            if (hasTopup)
                row.Cells.Add(new TableCell(new Paragraph(new Run(pr.TopUp.ToPrintCurrencyString(2)))).ApplyBorder());

            // Actual pay is the last cell of every row, matching the last declared column.
            row.Cells.Add(new TableCell(new Paragraph(new Run(pr.ActualPay.ToPrintCurrencyString(2)))).ApplyBorder());

            return row;
        }

        /// <summary>
        /// Builds the bold heading row. It receives no basic value flag, so its plain currency
        /// heading depends on bonus and statutory alone, and Build corrects that cell afterwards
        /// through basicIndex.
        /// </summary>
        private static TableRow BuildHeader(bool hasOvertime, bool hasTime, bool hasBonus, bool hasTopup, bool hasReferencePeriodVariance,
            bool hasReference, bool hasStatutory)
        {
            var row = new TableRow();

            row.FontWeight = FontWeights.Bold;

            if (hasReference)
            {
                row.Cells.Add(new TableCell(new Paragraph(new Run("Reference"))).ApplyFirstColumnHeaderBorder());
                // Blank heading over the two-column name cell of each data row.
                row.Cells.Add(new TableCell() { ColumnSpan = 2 }.ApplyHeaderBorder());
            }
            else
            {
                // Without a reference column, the blank spanning heading is the first cell and
                // takes the first-column header border.
                row.Cells.Add(new TableCell() { ColumnSpan = 2 }.ApplyFirstColumnHeaderBorder());
            }

            if (hasOvertime)
            {
                row.Cells.Add(new TableCell(new Paragraph(new Run($"Time"))).ApplyHeaderBorder());
                row.Cells.Add(new TableCell(new Paragraph(new Run($"Overtime"))).ApplyHeaderBorder());
            }

            if (hasTime)
            {
                row.Cells.Add(new TableCell(new Paragraph(new Run($"Total Time (HH:MM)"))).ApplyHeaderBorder());
                row.Cells.Add(new TableCell(new Paragraph(new Run($"Total Time (decimal)"))).ApplyHeaderBorder());
            }

            // The single | on two bools gives the same result as ||, only evaluating both sides.
            if (hasBonus|hasStatutory)
                row.Cells.Add(new TableCell(new Paragraph(new Run(FarmConfiguration.Currency.ToCurrencyString()))).ApplyHeaderBorder());

            if (hasBonus)
                row.Cells.Add(new TableCell(new Paragraph(new Run($"Bonus {FarmConfiguration.Currency.ToCurrencyString()}"))).ApplyHeaderBorder());

            if (hasStatutory)
                row.Cells.Add(new TableCell(new Paragraph(new Run($"Statutory {FarmConfiguration.Currency.ToCurrencyString()}"))).ApplyHeaderBorder());

            row.Cells.Add(new TableCell(new Paragraph(new Run($"Total {FarmConfiguration.Currency.ToCurrencyString()}"))).ApplyHeaderBorder());
            // The weight heading is FarmConfiguration.WeightUnit, which is reused with /hr in the
            // time block below.
            row.Cells.Add(new TableCell(new Paragraph(new Run($"{FarmConfiguration.WeightUnit}"))).ApplyHeaderBorder());

            if (hasTime)
            {
                row.Cells.Add(new TableCell(new Paragraph(new Run($"{FarmConfiguration.WeightUnit}/hr"))).ApplyHeaderBorder());
                row.Cells.Add(new TableCell(new Paragraph(new Run($"{FarmConfiguration.Currency.ToCurrencyString()}/hr"))).ApplyHeaderBorder());
                row.Cells.Add(new TableCell(new Paragraph(new Run($"Target {FarmConfiguration.Currency.ToCurrencyString()}"))).ApplyHeaderBorder());
                row.Cells.Add(new TableCell(new Paragraph(new Run($"Variance {FarmConfiguration.Currency.ToCurrencyString()}"))).ApplyHeaderBorder());
                row.Cells.Add(new TableCell(new Paragraph(new Run($"Variance {FarmConfiguration.Currency.ToCurrencyString()}/hr"))).ApplyHeaderBorder());
            }

            if (hasReferencePeriodVariance)
                row.Cells.Add(new TableCell(new Paragraph(new Run($"Ref Period Variance {FarmConfiguration.Currency.ToCurrencyString()}"))).ApplyHeaderBorder());

            // Unlike the other money headings, topup and actual pay carry no currency symbol.
            if (hasTopup)
                row.Cells.Add(new TableCell(new Paragraph(new Run($"Topup pay"))).ApplyHeaderBorder());

            row.Cells.Add(new TableCell(new Paragraph(new Run($"Actual pay"))).ApplyHeaderBorder());

            return row;
        }

        #endregion
    }
}
