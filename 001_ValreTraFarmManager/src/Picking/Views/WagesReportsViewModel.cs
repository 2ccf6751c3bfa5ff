/*
 * Builds the wages report screens and their printable flow documents for reference periods and pay
 * periods, and prints them. A caller fills one of two selection lists through the list-taking Show
 * overloads. Picking an item in that list runs the matching callback, and the caller then hands
 * report data back through the other Show overloads. Those overloads build a FlowDocument and
 * assign it to Document, whose setter applies the A4 page layout for the current orientation and
 * enables printing. Print lays the same document out again to the printer's printable area and
 * sends it through a paginator.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Printing;
using ValreTra.FarmManager.UI;
using ReferencePeriod = ValreTra.FarmManager.Picking.Entities.ReferencePeriod;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Each setter below returns early when the new value equals the old one, so change
    /// notifications and selection callbacks fire only on a real change. List properties compare by
    /// reference, so a new list holding the same items still notifies.
    /// </summary>
    public class WagesReportsViewModel : ViewModelBase, IWagesReportsView
    {
        /// <summary>
        /// Supplies the Farm whose registered number, name and address head every timesheet.
        /// </summary>
        private readonly IFarmService farmService;
        private List<ReferencePeriod> referencePeriods;
        private ReferencePeriod selectedReferencePeriod;
        private bool canLoad;
        private FlowDocument document;
        /// <summary>
        /// Orientation code: 1 sets the on-screen page width to the A4 width, and any other value
        /// uses the A4 height as the width; Print treats 0 as landscape.
        /// </summary>
        private int orientation = 1;
        private List<ReferencePeriodPickerOverview> details;
        private bool canPrint;
        private bool printDetails;

        private List<PayPeriodData> payPeriods;
        private PayPeriodData selectedPayPeriod;
        /// <summary>
        /// The A4 paper size taken from the default printer's sizes in the constructor, or a fixed
        /// fallback, so it is never null once construction ends.
        /// </summary>
        private readonly PaperSize a4;

        /// <summary>
        /// The two list-taking Show overloads set exactly one of this flag and showingPayPeriods to
        /// true.
        /// </summary>
        private bool showingReferencePeriods;

        private bool showingPayPeriods;

        public WagesReportsViewModel(IFarmService farmService)
        {
            this.farmService = farmService;
            // No document exists yet, so printing starts disabled until the Document setter
            // receives a document.
            this.CanPrint = false;

            // A PrinterSettings made without naming a printer describes the default printer, so
            // the A4 size comes from whichever printer is default when the view model is created.
            PrinterSettings pkInstalledPrinters = new PrinterSettings();
            foreach (PaperSize _PaperSize in pkInstalledPrinters.PaperSizes)
            {
                // If several sizes report the A4 kind, the loop keeps the last one.
                if (_PaperSize.Kind == PaperKind.A4)
                    this.a4 = _PaperSize;
            }

            // With no A4 entry, or no paper sizes at all, fall back to 827 by 1169, which is A4 in
            // the hundredths of an inch that PaperSize uses.
            if (this.a4 == null)
                this.a4 = new PaperSize("A4", 827, 1169);
        }

        public override string Title
        {
            get
            {
                return "Wages Reports";
            }
        }

        /// <summary>
        /// Set by the owner; it receives the Id of a newly chosen reference period, not the period
        /// object.
        /// </summary>
        public Action<int> ReferencePeriodSelected { get; set; }

        /// <summary>
        /// Set by the owner; it receives the newly chosen pay period object itself.
        /// </summary>
        public Action<PayPeriodData> PayPeriodSelected { get; set; }

        /// <summary>
        /// Puts the view in the content panel, fills the reference period list and makes it the
        /// visible one; the pay period list keeps its old contents but is hidden.
        /// </summary>
        public void Show(List<ReferencePeriod> referencePeriods)
        {
            this.shell.ShowInContentPanel(this, true);
            ReferencePeriods = referencePeriods;
            ShowingPayPeriods = false;
            ShowingReferencePeriods = true;
        }

        /// <summary>
        /// Mirror of the reference period overload: fills the pay period list and makes it the only
        /// visible list.
        /// </summary>
        public void Show(List<PayPeriodData> payPeriods)
        {
            this.shell.ShowInContentPanel(this, true);
            PayPeriods = payPeriods;
            ShowingPayPeriods = true;
            ShowingReferencePeriods = false;
        }

        /// <summary>
        /// With printDetails false, builds the one-table summary of all pickers; with true, builds
        /// one timesheet page per picker. additionalText only reaches the timesheets. The summary
        /// title reads SelectedReferencePeriod, so a period must be selected before this runs with
        /// printDetails false.
        /// </summary>
        public void Show(List<ReferencePeriodPickerOverview> details, bool printDetails, string additionalText)
        {
            if (!printDetails)
                Document = this.BuildDocument(details);
            else
                Document = this.BuildReferencePeriodTimesheets(details, additionalText);
        }

        /// <summary>
        /// Builds one timesheet page per pay record, each ending with additionalText under its
        /// signature lines.
        /// </summary>
        public void Show(List<PayRecordData> payPeriods, bool printDetails, string additionalText)
        {
            Document = this.BuildDocument(payPeriods, additionalText);
        }

        public List<PayPeriodData> PayPeriods
        {
            get
            {
                return this.payPeriods;
            }
            set
            {
                if (Equals(value, this.payPeriods))
                {
                    return;
                }

                this.payPeriods = value;
                this.NotifyOfPropertyChange(() => this.PayPeriods);
            }
        }

        public List<ReferencePeriod> ReferencePeriods
        {
            get
            {
                return this.referencePeriods;
            }
            set
            {
                if (Equals(value, this.referencePeriods))
                {
                    return;
                }

                this.referencePeriods = value;
                this.NotifyOfPropertyChange(() => this.ReferencePeriods);
            }
        }

        public ReferencePeriod SelectedReferencePeriod
        {
            get
            {
                return this.selectedReferencePeriod;
            }
            set
            {
                if (Equals(value, this.selectedReferencePeriod))
                {
                    return;
                }

                this.selectedReferencePeriod = value;
                this.NotifyOfPropertyChange(() => this.SelectedReferencePeriod);
                // Only a non-null choice triggers loading; clearing the selection notifies but
                // calls no callback.
                if (this.selectedReferencePeriod != null)
                    this.LoadReferencePeriod();
            }
        }

        public PayPeriodData SelectedPayPeriod
        {
            get
            {
                return this.selectedPayPeriod;
            }
            set
            {
                if (Equals(value, this.selectedPayPeriod))
                {
                    return;
                }

                this.selectedPayPeriod = value;
                this.NotifyOfPropertyChange(() => this.SelectedPayPeriod);
                // As with reference periods, a null selection notifies without invoking
                // PayPeriodSelected.
                if (this.selectedPayPeriod != null)
                    this.LoadPayPeriod();
            }
        }

        public bool ShowingPayPeriods
        {
            get
            {
                return this.showingPayPeriods;
            }
            set
            {
                if (value.Equals(this.showingPayPeriods))
                {
                    return;
                }

                this.showingPayPeriods = value;
                this.NotifyOfPropertyChange(() => this.ShowingPayPeriods);
            }
        }

        public bool ShowingReferencePeriods
        {
            get
            {
                return this.showingReferencePeriods;
            }
            set
            {
                if (value.Equals(this.showingReferencePeriods))
                {
                    return;
                }

                this.showingReferencePeriods = value;
                this.NotifyOfPropertyChange(() => this.ShowingReferencePeriods);
            }
        }

        public FlowDocument Document
        {
            get
            {
                return this.document;
            }
            set
            {
                if (Equals(value, this.document))
                {
                    return;
                }

                this.document = value;
                // Printing is enabled exactly when a document is present.
                this.CanPrint = this.document != null;

                if (this.document != null)
                {
                    // The white background makes the on-screen page look like paper, and the page
                    // width follows orientation: with the fallback size and orientation 1,
                    // PageWidth is 827.
                    this.document.Background = new SolidColorBrush(Colors.White);
                    this.document.PageWidth = this.orientation == 1 ? this.a4.Width : this.a4.Height;
                    this.document.PagePadding = new Thickness(50);
                    this.document.ColumnGap = 0;
                    // ColumnWidth is the page width less the 50-unit padding on each side, so the
                    // content flows in one column: 827 - 0 - 50 - 50 = 727 with the fallback size.
                    this.document.ColumnWidth = this.document.PageWidth - this.document.ColumnGap - this.document.PagePadding.Left - this.document.PagePadding.Right;
                }

                // Document is notified first, then CanPrint, so bound print commands see the
                // updated state.
                this.NotifyOfPropertyChange(() => this.Document);
                this.NotifyOfPropertyChange(() => this.CanPrint);
            }
        }

        public int Orientation
        {
            get
            {
                return this.orientation;
            }
            set
            {
                if (value == orientation)
                    return;

                orientation = value;
                this.NotifyOfPropertyChange(() => this.Orientation);

                // A later orientation change updates only PageWidth; padding, column width and
                // page height stay as the Document setter or Print left them.
                if (this.document != null)
                    this.document.PageWidth = this.orientation == 1 ? a4.Width : a4.Height;

            }
        }

        private void LoadReferencePeriod()
        {
            // The callback and the selection are read into locals once, so the null check and the
            // call use the same values.
            var callback = this.ReferencePeriodSelected;
            var referencePeriod = this.SelectedReferencePeriod;
            if (callback == null || referencePeriod == null)
                return;

            callback(referencePeriod.Id);
        }

        private void LoadPayPeriod()
        {
            var callback = this.PayPeriodSelected;
            var payPeriod = this.SelectedPayPeriod;
            if (callback == null || payPeriod == null)
                return;

            callback(payPeriod);
        }

        public bool CanPrint
        {
            get
            {
                return this.canPrint;
            }
            set
            {
                if (value.Equals(this.canPrint))
                {
                    return;
                }

                this.canPrint = value;
                this.NotifyOfPropertyChange(() => this.CanPrint);
            }
        }
        public void Print()
        {
            // There is nothing to print until a Show overload has built a report.
            var document = this.Document;
            if (document == null)
                return;

            var printDialog = new PrintDialog();
            // Orientation 0 requests landscape; every other value, including the default 1,
            // requests portrait.
            printDialog.PrintTicket.PageOrientation = this.Orientation == 0 ? System.Printing.PageOrientation.Landscape : System.Printing.PageOrientation.Portrait;
            printDialog.UserPageRangeEnabled = true;
            // ShowDialog returns false or null when the dialog is cancelled or closed, and nothing
            // prints in that case.
            if (printDialog.ShowDialog().GetValueOrDefault())
            {
                // This resizes the document that is also shown on screen, so the displayed
                // document keeps the printable-area dimensions after printing.
                document.PageHeight = printDialog.PrintableAreaHeight;
                document.PageWidth = printDialog.PrintableAreaWidth;
                document.ColumnGap = 0;
                // The column width is recomputed from the new page width, so the content still
                // fills a single column on the printed page.
                document.ColumnWidth = document.PageWidth - document.ColumnGap - document.PagePadding.Left - document.PagePadding.Right;

                // The paginator gets the document, a request to repeat table headers on each page,
                // and a page size equal to the printable area.
                var definition = new PimpedPaginator.Definition();
                definition.RepeatTableHeaders = true;
                definition.PageSize = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
                var paginator = new PimpedPaginator(document, definition);
                printDialog.PrintDocument(paginator, "Print Job");
            }
        }

        /// <summary>
        /// Builds one page per picker: a header, that picker's pay records laid out two per table
        /// row, and a footer whose totals come from the overview rather than being recomputed here.
        /// </summary>
        private FlowDocument BuildReferencePeriodTimesheets(List<ReferencePeriodPickerOverview> referencePeriodDetails, string additionalText)
        {
            var farm = this.farmService.Farm;

            var document = new FlowDocument();
            document.FontSize = 11;

            bool first = true;
            foreach (var referencePeriodDetail in referencePeriodDetails)
            {
                var section = new Section();
                // Each employee's section sits in a Figure inside a KeepTogether paragraph, which
                // holds the timesheet as one block; every block after the first starts on a new
                // page.
                var figure = new Paragraph(new Figure(section)) { KeepTogether = true };
                document.Blocks.Add(figure);

                if (!first)
                    figure.BreakPageBefore = true;
                first = false;

                section.Blocks.Add(this.BuildTimesheetHeader(referencePeriodDetail.Employee, farm));

                var table = new Table();
                table.Columns.Add(new TableColumn());
                table.Columns.Add(new TableColumn());
                var tableRowGroup = new TableRowGroup();
                table.RowGroups.Add(tableRowGroup);

                var columnSplit = referencePeriodDetail.Records.Count / 2;
                if (columnSplit * 2 < referencePeriodDetail.Records.Count)
                    columnSplit++;

                TableRow tableRow = null;

                int tableColumnIndex = 0;

                // Records fill a two-cell row from left to right, and a new row starts after every
                // second record. With 5 records the rows hold 2, 2 and 1 cells, so the last row's
                // second column stays empty.
                foreach (var payRecordData in referencePeriodDetail.Records)
                {
                    if (tableRow == null)
                    {
                        tableRow = new TableRow();
                        tableRowGroup.Rows.Add(tableRow);
                    }

                    // Record tables here are built without the start, end and breaks columns.
                    tableRow.Cells.Add(new TableCell(this.BuildTimesheetDetails(payRecordData, false)));

                    tableColumnIndex++;

                    if (tableColumnIndex == 2)
                    {
                        tableColumnIndex = 0;
                        tableRow = null;
                    }
                }

                section.Blocks.Add(table);

                // Hours, pay, hourly rate, variance and statutory amount all come precomputed on
                // the overview.
                section.Blocks.Add(this.BuildTimesheetFooter(referencePeriodDetail.Minutes, referencePeriodDetail.CompositeTotal, referencePeriodDetail.ValuePerHour, referencePeriodDetail.Variance, referencePeriodDetail.Statutory, additionalText));
            }

            return document;
        }

        /// <summary>
        /// Uses the same one-page-per-employee layout as the reference period timesheets, but
        /// places one pay record per page and computes the footer figures here from the record's
        /// own amounts.
        /// </summary>
        private FlowDocument BuildDocument(List<PayRecordData> payPeriods, string additionalText)
        {
            var farm = this.farmService.Farm;

            var document = new FlowDocument();
            document.FontSize = 11;

            bool first = true;
            foreach (var payPeriod in payPeriods)
            {
                var section = new Section();
                var figure = new Paragraph(new Figure(section)) { KeepTogether = true };
                document.Blocks.Add(figure);

                if (!first)
                    figure.BreakPageBefore = true;
                first = false;

                section.Blocks.Add(this.BuildTimesheetHeader(payPeriod.Employee, farm));

                var table = new Table();
                table.Columns.Add(new TableColumn());
                table.Columns.Add(new TableColumn());
                table.Columns.Add(new TableColumn());
                table.Columns.Add(new TableColumn());
                var tableRowGroup = new TableRowGroup();
                table.RowGroups.Add(tableRowGroup);

                // An empty cell on each side of a cell spanning the middle two of four columns
                // centres the record table at half the page width.
                var tableRow = new TableRow();
                tableRow.Cells.Add(new TableCell());
                tableRow.Cells.Add(new TableCell(this.BuildTimesheetDetails(payPeriod, false)) { ColumnSpan = 2 });
                tableRow.Cells.Add(new TableCell());
                tableRowGroup.Rows.Add(tableRow);

                section.Blocks.Add(table);
                
                // Missing amounts count as zero: a Value of 300, no bonus and a TopUp of 20 give a
                // basic pay of 320.
                var basicPay = payPeriod.Value.GetValueOrDefault() + payPeriod.BonusValue.GetValueOrDefault() + payPeriod.TopUp.GetValueOrDefault();
                // The rate divides basic pay by the hours that ToHours gives for TotalMinutes;
                // missing or zero minutes give a rate of 0 instead of a division by zero.
                var hourlyRate = payPeriod.TotalMinutes.GetValueOrDefault() == 0 ? 0 : basicPay / payPeriod.TotalMinutes.GetValueOrDefault().ToHours();
                // The variance is negative when pay falls below target: 320 against a target of
                // 300 gives 20, and a missing target counts as 0.
                var variance = basicPay - payPeriod.Target.GetValueOrDefault();
                var statutory = payPeriod.StatutoryValue.GetValueOrDefault();

                // Missing total minutes are passed as 0, which the footer formats as the hours
                // worked.
                section.Blocks.Add(this.BuildTimesheetFooter(payPeriod.TotalMinutes.GetValueOrDefault(0), basicPay, hourlyRate, variance, statutory, additionalText));
            }

            return document;
        }

        /// <summary>
        /// Builds the totals table, the breaks note, the declaration, the signature lines and any
        /// extra text. total is in minutes, and the money values arrive already computed by the
        /// caller.
        /// </summary>
        private Block BuildTimesheetFooter(int total, decimal basicPay, decimal payRate, decimal variance, decimal statutory, string additionalText)
        {
            var section = new Section();

            var table = new Table();
            table.CellSpacing = 0;
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            var tableRowGroup = new TableRowGroup();
            table.RowGroups.Add(tableRowGroup);

            var tableRow = new TableRow();
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run("TOTAL HOURS WORKED FOR PERIOD")) { Margin = new Thickness(0) }));
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(total.TimespanToString())) { FontWeight = FontWeights.Bold, Margin = new Thickness(0) }));
            tableRowGroup.Rows.Add(tableRow);

            tableRow = new TableRow();
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run("TOTAL BASIC PAY FOR PERIOD")) { Margin = new Thickness(0) }));
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(basicPay.ToCurrencyString())) { FontWeight = FontWeights.Bold, Margin = new Thickness(0) }));
            tableRowGroup.Rows.Add(tableRow);

            // The statutory row appears only for a positive amount, so a zero or negative
            // statutory value leaves the row out.
            if (statutory > 0.0M)
            {
                tableRow = new TableRow();
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run("TOTAL STATUTORY PAY FOR PERIOD")) { Margin = new Thickness(0) }));
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run(statutory.ToCurrencyString())) { FontWeight = FontWeights.Bold, Margin = new Thickness(0) }));
                tableRowGroup.Rows.Add(tableRow);
            }

            tableRow = new TableRow();
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run("EARNINGS PER HOUR FOR PERIOD")) { Margin = new Thickness(0) }));
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(payRate.ToCurrencyString())) { FontWeight = FontWeights.Bold, Margin = new Thickness(0) }));
            tableRowGroup.Rows.Add(tableRow);

            tableRow = new TableRow();
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run("TOTAL MIN. WAGE VARIANCE FOR PERIOD")) { Margin = new Thickness(0) }));
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(variance.ToCurrencyString())) { FontWeight = FontWeights.Bold, Margin = new Thickness(0) }));
            tableRowGroup.Rows.Add(tableRow);

            section.Blocks.Add(table);
            section.Blocks.Add(new Paragraph(new Run("* NO. OF HOURS EXCLUDES MEAL BREAKS AND REST BREAKS. ALL BREAKS TAKEN IN ACCORDANCE WITH COMPANY POLICY.")) { TextAlignment = TextAlignment.Center, FontStyle = FontStyles.Italic, Margin = new Thickness(0) });
            section.Blocks.Add(new Paragraph(new Run("I DECLARE THAT THE ABOVE INFORMATION IN RELATION TO DAILY AND WEEKLY HOURS WORKED IS CORRECT")) { Margin = new Thickness(0) });

            // Empty spacer rows alternate with label rows whose second cell has only a bottom
            // border, which draws the line to sign on.
            var signatureTable = new Table();
            signatureTable.Columns.Add(new TableColumn());
            signatureTable.Columns.Add(new TableColumn());
            var signatureTableRowGroup = new TableRowGroup();
            signatureTable.RowGroups.Add(signatureTableRowGroup);

            var signatureTableRow = new TableRow();
            signatureTableRow.Cells.Add(new TableCell(new Paragraph(new Run("")) { Margin = new Thickness(0) }));
            signatureTableRowGroup.Rows.Add(signatureTableRow);

            signatureTableRow = new TableRow();
            signatureTableRow.Cells.Add(new TableCell(new Paragraph(new Run("SIGNATURE OF EMPLOYER")) { Margin = new Thickness(0) }));
            signatureTableRow.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))) { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(0, 0, 0, 1) });
            signatureTableRowGroup.Rows.Add(signatureTableRow);
            
            signatureTableRow = new TableRow();
            signatureTableRow.Cells.Add(new TableCell(new Paragraph(new Run("")) { Margin = new Thickness(0) }));
            signatureTableRowGroup.Rows.Add(signatureTableRow);

            signatureTableRow = new TableRow();
            signatureTableRow.Cells.Add(new TableCell(new Paragraph(new Run("SIGNATURE OF EMPLOYEE")) { Margin = new Thickness(0) }));
            signatureTableRow.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty)) { Margin = new Thickness(0) }) { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(0, 0, 0, 1) });
            signatureTableRowGroup.Rows.Add(signatureTableRow);
            
            section.Blocks.Add(signatureTable);

            // Extra text is added only when it contains at least one non-whitespace character.
            if (!string.IsNullOrWhiteSpace(additionalText))
            {
                section.Blocks.Add(new Paragraph(new Run(additionalText)) { Margin = new Thickness(0) });
            }

            return section;
        }

        /// <summary>
        /// Builds one bordered table for a pay record: a header row, one row per time record and a
        /// total row. With showtimes false it has two columns, date and hours worked; true adds
        /// start, end and breaks for five columns.
        /// </summary>
        private Block BuildTimesheetDetails(PayRecordData payRecordData, bool showtimes)
        {
            var table = new Table();
            table.CellSpacing = 0;
            table.BorderBrush = Brushes.Gray;
            table.BorderThickness = new Thickness(1.0);
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            if (showtimes)
            {
                table.Columns.Add(new TableColumn());
                table.Columns.Add(new TableColumn());
                table.Columns.Add(new TableColumn());
            }
            
            var tableRowGroup = new TableRowGroup();
            table.RowGroups.Add(tableRowGroup);

            var tableRow = new TableRow();
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run("DATE")) { FontWeight = FontWeights.Bold, Margin = new Thickness(0) }) { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(0, 0, 0, 0.5) });
            if (showtimes)
            {
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run("START")) { FontWeight = FontWeights.Bold, Margin = new Thickness(0) }) { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(0, 0, 0, 0.5) });
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run("END")) { FontWeight = FontWeights.Bold, Margin = new Thickness(0) }) { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(0, 0, 0, 0.5) });
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run("BREAKS")) { FontWeight = FontWeights.Bold, Margin = new Thickness(0) }) { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(0, 0, 0, 0.5) });
            }
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run("HOURS WORKED")) { FontWeight = FontWeights.Bold, Margin = new Thickness(0) }) { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(0, 0, 0, 0.5) });
            
            tableRowGroup.Rows.Add(tableRow);

            // Rows follow the order of the Time collection; no sorting happens here.
            foreach (var timeRecord in payRecordData.Time)
            {
                tableRow = new TableRow();
                // Dates print with the abbreviated day and month names of the current culture.
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run(timeRecord.Date.ToString("ddd dd MMM yyyy"))) { Margin = new Thickness(0) }));
                if (showtimes)
                {
                    tableRow.Cells.Add(new TableCell(new Paragraph(new Run(timeRecord.Start.TimespanToString())) { Margin = new Thickness(0) }));
                    tableRow.Cells.Add(new TableCell(new Paragraph(new Run(timeRecord.End.TimespanToString())) { Margin = new Thickness(0) }));
                    tableRow.Cells.Add(new TableCell(new Paragraph(new Run(timeRecord.Breaks.TimespanToString())) { Margin = new Thickness(0) }));
                }
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run(timeRecord.Minutes.TimespanToString())) { Margin = new Thickness(0) }));
                tableRowGroup.Rows.Add(tableRow);
            }

            tableRow = new TableRow();
            // The total row shows the record's TotalMinutes, not a sum of the rows above it.
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run("TOTAL HOURS WORKED")) { Margin = new Thickness(0) }) { FontWeight = FontWeights.Bold });
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(payRecordData.TotalMinutes.TimespanToString())) { Margin = new Thickness(0) }));
            // With times shown, three empty cells pad the total row out to the five columns.
            if (showtimes)
            {
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run("")) { Margin = new Thickness(0) }));
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run("")) { Margin = new Thickness(0) }));
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run("")) { Margin = new Thickness(0) }));
            }
            tableRowGroup.Rows.Add(tableRow);

            return table;
        }

        /// <summary>
        /// Builds the TIMESHEET title, then a two-column table of employer and employee details
        /// with each value cell underlined by a bottom border, then a note on hours.
        /// </summary>
        private Block BuildTimesheetHeader(PickerData employee, FarmData farm)
        {
            var section = new Section();
            section.Blocks.Add(new Paragraph(new Run("TIMESHEET") { FontSize = 14, FontWeight = FontWeights.Bold }) { TextAlignment = TextAlignment.Center, Margin = new Thickness(0) });

            var table = new Table();
            table.CellSpacing = 0;
            section.Blocks.Add(table);

            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            var tableRowGroup = new TableRowGroup();
            table.RowGroups.Add(tableRowGroup);

            // The PAYE row is left out entirely when the farm's registered number is null or
            // whitespace.
            if (!string.IsNullOrWhiteSpace(farm.RegisteredNumber))
            {
                var tableRow = new TableRow();
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run("EMPLOYER'S PAYE REGISTERED NUMBER:")) { Margin = new Thickness(0) }));
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run(farm.RegisteredNumber))) { BorderThickness = new Thickness(0, 0, 0, 0.5), BorderBrush = Brushes.Gray });
                tableRowGroup.Rows.Add(tableRow);
            }

            var tableRow1 = new TableRow();
            tableRow1.Cells.Add(new TableCell(new Paragraph(new Run("BUSINESS NAME OF EMPLOYER:")) { Margin = new Thickness(0) }));
            tableRow1.Cells.Add(new TableCell(new Paragraph(new Run(farm.Name.ToUpper())) { Margin = new Thickness(0) }) { BorderThickness = new Thickness(0, 0, 0, 0.5), BorderBrush = Brushes.Gray });
            tableRowGroup.Rows.Add(tableRow1);

            var tableRow2 = new TableRow();
            tableRow2.Cells.Add(new TableCell(new Paragraph(new Run("BUSINESS ADDRESS:")) { Margin = new Thickness(0) }));
            // A null address prints as an empty underlined cell instead of throwing on ToUpper.
            tableRow2.Cells.Add(new TableCell(new Paragraph(new Run((farm.Address ?? string.Empty).ToUpper())) { Margin = new Thickness(0) }) { BorderThickness = new Thickness(0, 0, 0, 0.5), BorderBrush = Brushes.Gray });
            tableRowGroup.Rows.Add(tableRow2);

            var tableRow3 = new TableRow();
            tableRow3.Cells.Add(new TableCell(new Paragraph(new Run("SURNAME:")) { Margin = new Thickness(0) }));
            tableRow3.Cells.Add(new TableCell(new Paragraph(new Run(employee.Surname.ToUpper())) { Margin = new Thickness(0) }) { BorderThickness = new Thickness(0, 0, 0, 0.5), BorderBrush = Brushes.Gray });
            tableRowGroup.Rows.Add(tableRow3);

            var tableRow4 = new TableRow();
            tableRow4.Cells.Add(new TableCell(new Paragraph(new Run("FIRST NAME:")) { Margin = new Thickness(0) }));
            tableRow4.Cells.Add(new TableCell(new Paragraph(new Run(employee.Forename.ToUpper())) { Margin = new Thickness(0) }) { BorderThickness = new Thickness(0, 0, 0, 0.5), BorderBrush = Brushes.Gray });
            tableRowGroup.Rows.Add(tableRow4);

            var tableRow5 = new TableRow();
            tableRow5.Cells.Add(new TableCell(new Paragraph(new Run("EMPLOYEE'S PPS (RSI) NUMBER:")) { Margin = new Thickness(0) }));
            tableRow5.Cells.Add(new TableCell(new Paragraph(new Run(employee.PPSNumber)) { Margin = new Thickness(0) }) { BorderThickness = new Thickness(0, 0, 0, 0.5), BorderBrush = Brushes.Gray });
            tableRowGroup.Rows.Add(tableRow5);

            section.Blocks.Add(new Paragraph(new Run("* NUMBER OF HOURS WORKED BY EMPLOYEE PER DAY AND PER PERIOD")) { FontWeight = FontWeights.Bold, Margin = new Thickness(0) });

            return section;
        }

        /// <summary>
        /// Builds the reference period summary: a title line, then one table with a header row and
        /// one row per picker in list order.
        /// </summary>
        private FlowDocument BuildDocument(List<ReferencePeriodPickerOverview> referencePeriodPickerOverviews)
        {
            // The statutory column appears for every picker when any picker has a positive
            // statutory amount, and for none otherwise.
            var showStatutory = referencePeriodPickerOverviews.Any(r => r.Statutory > 0.0M);

            var document = new FlowDocument();
            document.FontSize = 11;
            // The period's dates use the short date pattern of the current culture.
            document.Blocks.Add(new Paragraph(new Run($"Reference Period {this.SelectedReferencePeriod.Id} {selectedReferencePeriod.FromDate:d} - {selectedReferencePeriod.ToDate:d}")));

            var table = new Table();
            document.Blocks.Add(table);
            table.CellSpacing = 0;
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            // Twelve fixed columns plus the optional statutory one must match the cell counts from
            // BuildHeader and BuildRow, which both insert the statutory cell right after Time.
            if (showStatutory)
                table.Columns.Add(new TableColumn());

            var tableRowGroup = new TableRowGroup();
            table.RowGroups.Add(tableRowGroup);

            tableRowGroup.Rows.Add(this.BuildHeader(showStatutory));

            foreach (var overview in referencePeriodPickerOverviews)
            {
                tableRowGroup.Rows.Add(this.BuildRow(overview, showStatutory));
            }

            return document;
        }


        /// <summary>
        /// Produces the cells in the same order as BuildHeader, so the two must change together.
        /// The first cell uses the first-column border style and the rest use the normal border.
        /// </summary>
        private TableRow BuildRow(ReferencePeriodPickerOverview pickerData, bool showStatutory)
        {
            var tableRow = new TableRow();

            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.PickerReference))).ApplyFirstColumnBorder());
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.PickerSticker))).ApplyBorder());
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.PickerName))).ApplyBorder());
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.PickerSurname))).ApplyBorder());
            // Minutes are formatted by TimespanToString with its flag set, unlike the timesheet
            // cells, which call it without the flag.
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.Minutes.TimespanToString(true)))).ApplyBorder());
            if (showStatutory)
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.Statutory.ToCurrencyString()))).ApplyBorder());
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.CompositeTotal.ToCurrencyString()))).ApplyBorder());
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.Weight.ToWeightString()))).ApplyBorder());
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.ValuePerHour.ToCurrencyString()))).ApplyBorder());
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.WeightPerHour.ToWeightString()))).ApplyBorder());
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.Calculated.ToCurrencyString()))).ApplyBorder());
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.Variance.ToCurrencyString()))).ApplyBorder());
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.VariancePerHour.ToCurrencyString()))).ApplyBorder());

            return tableRow;
        }

        /// <summary>
        /// Header labels follow the same order and statutory condition as BuildRow; the Id column
        /// shows the picker's sticker, not a numeric Id.
        /// </summary>
        private TableRow BuildHeader(bool showStatutory)
        {
            var tableRow = new TableRow();
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run("Reference"))).ApplyFirstColumnHeaderBorder());
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run("Id"))).ApplyHeaderBorder());
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run("Name"))).ApplyHeaderBorder());
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run("Surname"))).ApplyHeaderBorder());
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run("Time"))).ApplyHeaderBorder());
            if (showStatutory)
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run("Statutory"))).ApplyHeaderBorder());
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run("Value"))).ApplyHeaderBorder());
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run("Weight"))).ApplyHeaderBorder());
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run("Value/hr"))).ApplyHeaderBorder());
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run("Weight/hr"))).ApplyHeaderBorder());
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run("Calculated"))).ApplyHeaderBorder());
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run("Variance"))).ApplyHeaderBorder());
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run("Variance/hr"))).ApplyHeaderBorder());

            return tableRow;
        }
    }
}
