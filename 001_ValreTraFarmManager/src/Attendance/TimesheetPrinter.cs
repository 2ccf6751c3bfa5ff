/*
 * Builds a printable WPF FlowDocument of picker timesheets covering one date range. Print walks
 * the timesheets and hands each to AddTimesheet, which stacks up to four sections as rows of one
 * outer table: a title block from BuildHeader, name, ID and work type from BuildEmployeeDetails, a
 * day-by-day clock-in grid with totals from BuildDetails and, when requested, a signature line
 * from AddSignBox. Each timesheet sits in its own kept-together paragraph, and every timesheet
 * after the first starts on a new page. The timesheets share only the document, the date range and
 * the two flags, which are passed down unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Media;
using System.Printing;
using System.Windows.Controls;
using System.Windows;
using ValreTra.FarmManager;
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Attendance.Entities;
using ValreTra.FarmManager.Printing;

namespace ValreTra.FarmManager.Attendance
{
    internal static class TimesheetPrinter
    {
        /// <summary>
        /// Extension method, so callers write timesheets.Print(from, to, breaks, signOff). The
        /// document is returned rather than printed. An empty sequence gives a document with only
        /// these page settings and no content.
        /// </summary>
        public static FlowDocument Print(this IEnumerable<Timesheet> timesheets, DateTime fromDate, DateTime toDate, bool showBreaks, bool showSignOff)
        {
            FlowDocument doc = new FlowDocument();
            doc.FontSize = 14;
            doc.ColumnGap = 0;
            // A uniform 50-unit margin applies to every page of the document.
            doc.PagePadding = new Thickness(50);
            // True only while the first timesheet is being added, so that only that timesheet
            // skips the page break and the output does not open with a blank page.
            bool first = true;
            foreach (Timesheet ts in timesheets)
            {
                AddTimesheet(ts, doc, fromDate, toDate, first, showBreaks, showSignOff);
                first = false;
            }
            return doc;
        }

     
        private static void AddTimesheet(Timesheet timesheet, FlowDocument doc, DateTime fromDate, DateTime toDate, bool first, bool showBreaks, bool showSignoffBox)
        {
    
            // The outer table sits inside a Figure inside a Paragraph marked KeepTogether, so
            // pagination tries to keep one timesheet's sections together rather than splitting
            // them across pages.
            Table table = new Table();
            Paragraph par = new Paragraph();
            par.KeepTogether = true;
            Figure fig = new Figure();
            fig.Blocks.Add(table);
            par.Inlines.Add(fig);
            doc.Blocks.Add(par);
            TableRowGroup rowGroup = new TableRowGroup();
            table.RowGroups.Add(rowGroup);
            TableRow row = new TableRow();
            TableCell cell;
            
            // Each section gets its own single-cell row in the outer table, in the order header,
            // employee details, daily grid and optional sign-off, which is the order they print.
            row.Cells.Add(cell = new TableCell());
            rowGroup.Rows.Add(row);
           
            cell.Blocks.Add(BuildHeader(fromDate, toDate));
            
            row = new TableRow();
            row.Cells.Add(cell = new TableCell());
            rowGroup.Rows.Add(row);
          
            cell.Blocks.Add(BuildEmployeeDetails(timesheet));
          
            row = new TableRow();
            row.Cells.Add(cell = new TableCell());
            rowGroup.Rows.Add(row);
           
            cell.Blocks.Add(BuildDetails(timesheet, fromDate, toDate, showBreaks));

            // The sign-off row is added only when requested, and always after the grid.
            if (showSignoffBox)
            {
                row = new TableRow();
                row.Cells.Add(cell = new TableCell());
                rowGroup.Rows.Add(row);
                cell.Blocks.Add(AddSignBox(timesheet));
            }
          
            if (table.Parent == null) doc.Blocks.Add(table);
            // Applied to the wrapping paragraph rather than the table, so the break falls before
            // the whole timesheet block. It is skipped for the first one.
            if (!first) par.BreakPageBefore = true;
           
        }

        /// <summary>
        /// Builds a one-row, six-column block: a bold "Signed:" label, the picker's full name
        /// across two columns and a three-column blank for the signature.
        /// </summary>
        private static Block AddSignBox(Timesheet timesheet)
        {
            Table table = new Table();
            table.CellSpacing = 0;
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());

            TableRowGroup rowGroup = new TableRowGroup();
            table.RowGroups.Add(rowGroup);

            TableRow row = new TableRow();
            rowGroup.Rows.Add(row);

            var p = new Paragraph();
            p.TextAlignment = TextAlignment.Left;
            p.FontWeight = FontWeights.Bold;
            p.Inlines.Add(new Run($"Signed: "));
            row.Cells.Add(new TableCell(p));
            p = new Paragraph();
            p.TextAlignment = TextAlignment.Left;
            p.Inlines.Add(new Run($"{timesheet.Picker.Forename} {timesheet.Picker.Surname}"));
            row.Cells.Add(new TableCell(p) { ColumnSpan = 2 });
            // This cell has only a gray bottom border and an empty run, so it prints as the line
            // to sign on.
            row.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))) { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(0, 0, 0, 1), ColumnSpan = 3 });

            return table;
        }

        /// <summary>
        /// Builds the day grid from fromDate to toDate inclusive: a header row, one or more rows
        /// per day and a closing Total row. Hours and break minutes are summed as the loop goes and
        /// printed at the end. showBreaks adds a Breaks column to every row.
        /// </summary>
        private static Block BuildDetails(Timesheet timesheet, DateTime fromDate, DateTime toDate, bool showBreaks)
        {
            Table table = new Table();
            table.CellSpacing = 0;
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            // The seventh column exists only when breaks are shown, matching the extra Breaks cell
            // added to each row below.
            if (showBreaks) table.Columns.Add(new TableColumn());
            TableRowGroup rowGroup = new TableRowGroup();
            table.RowGroups.Add(rowGroup);
            // day steps by whole days from fromDate, so any time of day in fromDate stays in every
            // dictionary key that is looked up. minutes and breakMinutes accumulate over the whole
            // range for the Total row.
            DateTime day = fromDate;
            int minutes = 0;
            int breakMinutes = 0;
            TableRow row = new TableRow();
            // Border values differ only at the row ends: the first cell gets a non-zero first
            // value and the last cell a non-zero third value, so each row closes on both sides.
            row.Cells.Add(new TableCell(new Paragraph(new Run("Date") { FontWeight = FontWeights.Bold } )).ApplyBorder(0.5, 0.5, 0, 0.5));
            row.Cells.Add(new TableCell(new Paragraph(new Run("Day") { FontWeight = FontWeights.Bold } )).ApplyBorder(0, 0.5, 0, 0.5));
            row.Cells.Add(new TableCell(new Paragraph(new Run("In") { FontWeight = FontWeights.Bold } )).ApplyBorder(0, 0.5, 0, 0.5));
            row.Cells.Add(new TableCell(new Paragraph(new Run("Out") { FontWeight = FontWeights.Bold } )).ApplyBorder(0, 0.5, 0, 0.5));
            if (showBreaks)
            {
                row.Cells.Add(new TableCell(new Paragraph(new Run("Hours") { FontWeight = FontWeights.Bold })).ApplyBorder(0, 0.5, 0, 0.5));
                row.Cells.Add(new TableCell(new Paragraph(new Run("Breaks") { FontWeight = FontWeights.Bold })).ApplyBorder(0, 0.5, 0.5, 0.5));
            }
            else row.Cells.Add(new TableCell(new Paragraph(new Run("Hours") { FontWeight = FontWeights.Bold })).ApplyBorder(0, 0.5, 0.5, 0.5));
            rowGroup.Rows.Add(row);
            // A do-while runs the body before testing, so at least one day row is produced even
            // when fromDate is later than toDate.
            do
            {
                TimeSheetDay day1;
                // A date missing from TimeEntries is replaced by a fresh TimeSheetDay, so the row
                // still prints and its entry count picks the branch below.
                if (!timesheet.TimeEntries.TryGetValue(day, out day1)) day1 = new TimeSheetDay();
                row = new TableRow();
                row.Cells.Add(new TableCell(new Paragraph(new Run(day.ToShortDateString()))).ApplyBorder(0.5, 0, 0, 0));
                row.Cells.Add(new TableCell(new Paragraph(new Run(day.ToString("ddd")))).ApplyBorder(0, 0, 0, 0));
                // A day with no entries prints only its date and weekday, with blank In, Out,
                // Hours and Breaks cells.
                if (day1.Entries.Count == 0)
                {
                    row.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))).ApplyBorder(0, 0, 0, 0));
                    row.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))).ApplyBorder(0, 0, 0, 0));
                    if (showBreaks)
                    {
                        row.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))).ApplyBorder(0, 0, 0, 0));
                        row.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))).ApplyBorder(0, 0, 0.5, 0));
                    }
                    else row.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))).ApplyBorder(0, 0, 0.5, 0));

                    rowGroup.Rows.Add(row);
                }
                else
                {
                    // The day's worked minutes are the sum of each entry's Total. Break minutes
                    // come from BreakTime for the whole day, not per entry.
                    int mins = day1.Entries.Sum(e => e.Total);

                    minutes += mins;
                    int breakMins = day1.BreakTime;

                    breakMinutes += breakMins;
                    bool first = true;
                    // Entries are sorted by start time of day, then by end time. A missing time
                    // counts as midnight through GetValueOrDefault, so such entries sort first.
                    foreach (TimeData d in day1.Entries.OrderBy(e => e.StartTime.GetValueOrDefault().TimeOfDay).ThenBy(e => e.EndTime.GetValueOrDefault().TimeOfDay))
                    {

                        // The first entry shares the row that already holds the date and weekday,
                        // and that row also carries the day's hour and break totals. Later entries
                        // get their own rows.
                        if (first)
                        {
                            // Hours come from TotalHours rather than Hours, so days are not
                            // dropped. For example, 485 minutes gives span.Minutes 5 and t of 480
                            // minutes, which prints "08:05". 1500 minutes gives "25:00" instead of
                            // wrapping to "01:00".
                            TimeSpan span = TimeSpan.FromMinutes(mins);
                            TimeSpan t = TimeSpan.FromMinutes(mins - span.Minutes);
                            row.Cells.Add(new TableCell(new Paragraph(new Run(d.StartTime?.ToShortTimeString() ?? string.Empty))));
                            row.Cells.Add(new TableCell(new Paragraph(new Run(d.EndTime?.ToShortTimeString() ?? string.Empty))));
                            if (showBreaks)
                            {
                                row.Cells.Add(new TableCell(new Paragraph(new Run($"{t.TotalHours:00}:{span.Minutes:00}"))).ApplyBorder(0, 0, 0, 0));
                                TimeSpan ts = TimeSpan.FromMinutes(breakMins);
                                // Same split as above applied to the day's break minutes. For
                                // example, 45 minutes gives s of 0 and prints "00:45".
                                TimeSpan s = TimeSpan.FromMinutes(day1.BreakTime - ts.Minutes);
                                row.Cells.Add(new TableCell(new Paragraph(new Run($"{s.TotalHours:00}:{ts.Minutes:00}"))).ApplyBorder(0, 0, 0.5, 0));
                            }
                            else row.Cells.Add(new TableCell(new Paragraph(new Run($"{t.TotalHours:00}:{span.Minutes:00}"))).ApplyBorder(0, 0, 0.5, 0));
                            rowGroup.Rows.Add(row);
                        }
                        else
                        {
                            // Continuation rows for the same day leave Date, Day, Hours and Breaks
                            // blank and show only this entry's In and Out times.
                            row = new TableRow();
                            row.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))).ApplyBorder(0.5, 0, 0, 0));
                            row.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))));
                            row.Cells.Add(new TableCell(new Paragraph(new Run(d.StartTime?.ToShortTimeString() ?? string.Empty))));
                            row.Cells.Add(new TableCell(new Paragraph(new Run(d.EndTime?.ToShortTimeString() ?? string.Empty))));
                            if (showBreaks)
                            {
                                row.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))).ApplyBorder(0, 0, 0, 0));
                                row.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))).ApplyBorder(0, 0, 0.5, 0));
                            }
                            else row.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))).ApplyBorder(0, 0, 0.5, 0));
                            rowGroup.Rows.Add(row);
                        }
                        first = false;
                    }
                }
                // Advance to the next calendar day. The loop ends once day passes toDate, so
                // toDate itself is included.
                day = day.AddDays(1);
            } while (day <= toDate);
            // The grand total uses the same hours:minutes split over the whole range. For example,
            // 2430 minutes prints "40:30".
            TimeSpan ts2 = TimeSpan.FromMinutes(minutes);
            TimeSpan t2 = TimeSpan.FromMinutes(minutes - ts2.Minutes);
            row = new TableRow();
            // Three blank cells with only a top border close the grid, and "Total" lands in the
            // Out column so the sums sit under Hours and Breaks.
            row.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))).ApplyBorder(0, 0.5, 0, 0));
            row.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))).ApplyBorder(0, 0.5, 0, 0));
            row.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))).ApplyBorder(0, 0.5, 0, 0));
            row.Cells.Add(new TableCell(new Paragraph(new Run("Total") { FontWeight = FontWeights.Bold })).ApplyBorder(0.5, 0.5, 0.5, 0.5));

            if (showBreaks)
            {
                TimeSpan ts = TimeSpan.FromMinutes(breakMinutes);
                TimeSpan t = TimeSpan.FromMinutes(breakMinutes - ts.Minutes);
                row.Cells.Add(new TableCell(new Paragraph(new Run($"{t2.TotalHours:00}:{ts2.Minutes:00}"))).ApplyBorder(0, 0.5, 0, 0.5));
                row.Cells.Add(new TableCell(new Paragraph(new Run($"{t.TotalHours:00}:{ts.Minutes:00}"))).ApplyBorder(0, 0.5, 0.5, 0.5));
            }
            else row.Cells.Add(new TableCell(new Paragraph(new Run($"{t2.TotalHours:00}:{ts2.Minutes:00}"))).ApplyBorder(0, 0.5, 0.5, 0.5));
            
            rowGroup.Rows.Add(row);
            return table;
        }

        /// <summary>
        /// Builds a three-row table of label and value pairs for the picker's name, Sticker and
        /// work type. Each row is padded with three single-space cells.
        /// </summary>
        private static Block BuildEmployeeDetails(Timesheet timesheet)
        {
            Table table = new Table();
            table.CellSpacing = 0;
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());

            TableRowGroup rowGroup = new TableRowGroup();
            table.RowGroups.Add(rowGroup);

            TableRow row = new TableRow();
            rowGroup.Rows.Add(row);
            
            var p = new Paragraph();
            p.TextAlignment = TextAlignment.Left;
            p.FontWeight = FontWeights.Bold;
            p.Inlines.Add(new Run($"Name:"));
            row.Cells.Add(new TableCell(p));
            p = new Paragraph();
            p.TextAlignment = TextAlignment.Left;
            p.Inlines.Add(new Run($"{timesheet.Picker.Forename} {timesheet.Picker.Surname}"));
            row.Cells.Add(new TableCell(p));
            row.Cells.Add(new TableCell(new Paragraph(new Run($" "))));
            row.Cells.Add(new TableCell(new Paragraph(new Run($" "))));
            row.Cells.Add(new TableCell(new Paragraph(new Run($" "))));

            row = new TableRow();
            rowGroup.Rows.Add(row);

            p = new Paragraph();
            p.TextAlignment = TextAlignment.Left;
            p.FontWeight = FontWeights.Bold;
            p.Inlines.Add(new Run($"ID:"));
            row.Cells.Add(new TableCell(p));
            p = new Paragraph();
            p.TextAlignment = TextAlignment.Left;
            p.Inlines.Add(new Run($"{timesheet.Picker.Sticker}"));
            row.Cells.Add(new TableCell(p));
            row.Cells.Add(new TableCell(new Paragraph(new Run($" "))));
            row.Cells.Add(new TableCell(new Paragraph(new Run($" "))));
            row.Cells.Add(new TableCell(new Paragraph(new Run($" "))));

            row = new TableRow();
            rowGroup.Rows.Add(row);

            p = new Paragraph();
            p.TextAlignment = TextAlignment.Left;
            p.FontWeight = FontWeights.Bold;
            p.Inlines.Add(new Run($"Work Type:"));
            row.Cells.Add(new TableCell(p));
            p = new Paragraph();
            p.TextAlignment = TextAlignment.Left;
            // WorkType is null-conditional here, and interpolating a null yields an empty string,
            // so a timesheet without a work type prints a blank value.
            p.Inlines.Add(new Run($"{timesheet.WorkType?.Name}"));
            row.Cells.Add(new TableCell(p));
            row.Cells.Add(new TableCell(new Paragraph(new Run($" "))));
            row.Cells.Add(new TableCell(new Paragraph(new Run($" "))));
            row.Cells.Add(new TableCell(new Paragraph(new Run($" "))));

            return table;
        }

        /// <summary>
        /// Builds a three-row, single-column title block: "Timesheet", the farm name from
        /// FarmConfiguration and the date range, in decreasing font sizes, all centered.
        /// </summary>
        private static Block BuildHeader(DateTime fromDate, DateTime toDate)
        {
            Table table = new Table();
            table.CellSpacing = 0;
            TableRowGroup rowGroup = new TableRowGroup();
            table.RowGroups.Add(rowGroup);
            TableRow row = new TableRow();
            rowGroup.Rows.Add(row);
            var p = new Paragraph();
            p.FontSize = 18;
            p.TextAlignment = TextAlignment.Center;
            p.FontWeight = FontWeights.DemiBold;
            p.Inlines.Add(new Run("Timesheet"));
            row.Cells.Add(new TableCell(p));
            p = new Paragraph();
            p.FontSize = 16;
            p.TextAlignment = TextAlignment.Center;
            p.Inlines.Add(new Run(FarmConfiguration.Name));
            row = new TableRow();
            rowGroup.Rows.Add(row);
            row.Cells.Add(new TableCell(p));
            p = new Paragraph();
            p.FontSize = 14;
            p.TextAlignment = TextAlignment.Center;
            // .Date drops the time part, and ToShortDateString formats the range in the current
            // culture's short date pattern.
            p.Inlines.Add(new Run($"{fromDate.Date.ToShortDateString()} - {toDate.Date.ToShortDateString()}"));
            row = new TableRow();
            rowGroup.Rows.Add(row);
            row.Cells.Add(new TableCell(p));
            return table;
        }
    }
}
