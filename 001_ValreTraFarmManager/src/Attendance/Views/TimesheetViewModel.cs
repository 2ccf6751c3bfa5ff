/*
 * Presents timesheets for a chosen date range and work type as a FlowDocument that can be filtered
 * by picker name or sticker, printed or emailed. Show(workTypes, ...) sets defaults, works out
 * whether email is possible, calls the Load callback with the range and work type, and then marks
 * the screen as shown. Timesheet data comes in separately through Show(timesheets), which sorts it
 * and builds the document. Until the shown flag is set, the break and signing-box toggles only
 * store their value. After that, each change rebuilds the document and saves the choice as a
 * setting.
 */
namespace ValreTra.FarmManager.Attendance.Views
{
    using global::FarmManager.Standard.Configuration.Entities;
    using ValreTra.FarmManager.Attendance.Entities;
    using ValreTra.FarmManager.Client;
    using ValreTra.FarmManager.Common.Service;
    using ValreTra.FarmManager.Configuration.Data;
    using ValreTra.FarmManager.Infrastructure.ServiceLayer;
    using ValreTra.FarmManager.Infrastructure;
    using ValreTra.FarmManager.Picking.Views;
    using ValreTra.FarmManager.Shell.Service;
    using ValreTra.FarmManager.UI;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;

    public class TimesheetViewModel : ViewModelBase, ITimesheetView, IDocumentBuilder<Timesheet>
    {
        /// <summary>
        /// Sentinel "Everyone" entry placed first in the type list. View compares against it by
        /// reference, so selecting it means no work-type restriction.
        /// </summary>
        private readonly WorkTypeData all = new WorkTypeData { Name = "Everyone" };
        private List<WorkTypeData> types;
        private List<Timesheet> timesheets;
        private WorkTypeData selectedType;
        private DateTime toDate;
        private DateTime fromDate;
        private FlowDocument document;
        private bool showSigningBox;
        private bool showBreaks;
        /// <summary>
        /// Set at the end of Show(workTypes, ...). Before that, DoFilter and the toggle setters
        /// neither rebuild the document nor save settings.
        /// </summary>
        private bool shown;
        private string filter;
        private bool emailEnabled;
        private readonly ILocalStore store;
        private readonly IEmailService emailService;
        /// <summary>
        /// Email configuration from Show, used to compute CanEmail and passed on when emailing.
        /// </summary>
        private Setting setting;
        private bool canEmail;

        public override string Title => "Timesheets";

        public TimesheetViewModel(ILocalStore store, IEmailService emailService)
        {
            this.store = store;
            this.emailService = emailService;
        }

        public bool CanEmail
        {
            get => canEmail;
            set
            {
                if (value == canEmail)
                {
                    return;
                }

                canEmail = value;
                NotifyOfPropertyChange(() => CanEmail);
            }
        }

        public string Filter
        {
            get => filter;
            set
            {
                if (filter == value)
                {
                    return;
                }

                filter = value;
                NotifyOfPropertyChange(() => Filter);
            }
        }

        /// <summary>
        /// The Filter setter only stores the text, so the document reflects a new filter only after
        /// this runs. It does nothing before the screen is shown.
        /// </summary>
        public void DoFilter()
        {
            if (shown)
            {
                BuildDocument(timesheets, Filter);
            }
        }

        public void Show(List<WorkTypeData> workTypes, bool showSignBox, bool showBreaks, Setting configResSetting)
        {
            base.Show();

            // The default range is seven calendar days including today, e.g. if today is the 10th,
            // the range runs from the 4th to the 10th.
            FromDate = DateTime.Now.Date.AddDays(-6);
            ToDate = DateTime.Now.Date;

            // Copies the caller's list, so inserting the sentinel leaves that list unchanged.
            types = new List<WorkTypeData>(workTypes);
            types.Insert(0, all);
            SelectedType = all;

            this.ShowBreaks = showBreaks;
            this.ShowSigningBox = showSignBox;
            this.setting = configResSetting;
            // Email is possible either with the own-server option and a non-blank server name, or
            // with the shared server and a non-blank sender address. A null setting disables
            // email.
            this.CanEmail = setting != null && ((!string.IsNullOrWhiteSpace(setting.EmailServer) && setting.EmailOwnServer)
                || (setting.EmailSharedServer && !string.IsNullOrWhiteSpace(setting.EmailSenderAddress)));
            // Requests data for the default range before the screen is displayed.
            View();
            shell.ResetContentPanel(true);
            shell.ShowInContentPanel(this, true);
            // Set last so the toggle assignments above neither rebuild the document nor write
            // settings.
            shown = true;
        }

        public bool ShowSigningBox
        {
            get => showSigningBox;
            set
            {
                if (value == showSigningBox)
                {
                    return;
                }

                showSigningBox = value;
                NotifyOfPropertyChange(() => ShowSigningBox);
                if (shown)
                {
                    BuildDocument(timesheets, Filter);
                    // Saves the choice under a setting key as "Y" or "N". The completion callback
                    // discards the response.
                    var req = new UpdateSettingRequest("Timesheet.ShowSignBox", showSigningBox ? "Y" : "N");
                    IRequestDispatcher dispatcher = ServiceLocator.Current.GetInstance<IRequestDispatcher>();
                    dispatcher.Execute<UpdateSettingRequest, UpdateSettingResponse>(req,
                        (_, __,___) => { });
                }
            }
        }

        public bool ShowBreaks
        {
            get => showBreaks;
            set
            {
                if (value == showBreaks)
                {
                    return;
                }

                showBreaks = value;
                NotifyOfPropertyChange(() => ShowBreaks);
                if (shown)
                {
                    // Same rebuild-then-save sequence as ShowSigningBox, under its own setting
                    // key.
                    BuildDocument(timesheets, Filter);
                    var req = new UpdateSettingRequest("Timesheet.ShowBreaks", showBreaks ? "Y" : "N");
                    IRequestDispatcher dispatcher = ServiceLocator.Current.GetInstance<IRequestDispatcher>();
                    dispatcher.Execute<UpdateSettingRequest, UpdateSettingResponse>(req,
                        (_, __, ___) => { });
                }
            }
        }

        public void Show(List<Timesheet> timesheets)
        {
            // Keeps a copy ordered by picker sticker as a string. Later filtering, display and
            // email all follow this order.
            this.timesheets = timesheets.OrderBy(t => t.Picker.Sticker).ToList();
            BuildDocument(this.timesheets, Filter);
        }

        private void BuildDocument(List<Timesheet> timesheets, string filter)
        {
            var sheets = FilterTimesheets(timesheets, filter);
            // Assigning Document raises the change notification that refreshes the view.
            Document = BuildDocument(sheets);
        }

        private static List<Timesheet> FilterTimesheets(List<Timesheet> timesheets, string filter)
        {
            // A null or whitespace filter keeps every sheet. Otherwise a sheet is kept when its
            // forename, surname or sticker contains the text, ignoring case, e.g. "sm" matches
            // surname "Smith".
            bool hasFilter = !string.IsNullOrWhiteSpace(filter);
            filter = hasFilter ? filter.ToLowerInvariant() : string.Empty;
            var sheets = new List<Timesheet>();
            foreach (Timesheet t in timesheets)
            {
                if (!hasFilter ||
                    t.Picker.Forename.ToLowerInvariant().Contains(filter) ||
                    t.Picker.Surname.ToLowerInvariant().Contains(filter) ||
                    t.Picker.Sticker.ToLowerInvariant().Contains(filter))
                {
                    sheets.Add(t);
                }
            }

            return sheets;
        }

        public FlowDocument Document
        {
            get => document;
            set
            {
                if (Equals(value, document))
                {
                    return;
                }

                document = value;
                NotifyOfPropertyChange(() => Document);
            }
        }

        public DateTime FromDate
        {
            get => fromDate;
            set
            {
                if (value.Equals(fromDate))
                {
                    return;
                }

                fromDate = value;
                NotifyOfPropertyChange(() => FromDate);
            }
        }

        public DateTime ToDate
        {
            get => toDate;
            set
            {
                if (value.Equals(toDate))
                {
                    return;
                }

                toDate = value;
                NotifyOfPropertyChange(() => ToDate);
            }
        }

        public List<WorkTypeData> Types
        {
            get => types;
            set
            {
                if (Equals(value, types))
                {
                    return;
                }

                types = value;
                NotifyOfPropertyChange(() => Types);
            }
        }

        public WorkTypeData SelectedType
        {
            get => selectedType;
            set
            {
                if (Equals(value, selectedType))
                {
                    return;
                }

                selectedType = value;
                NotifyOfPropertyChange(() => SelectedType);
            }
        }

        /// <summary>
        /// Refits the displayed document to the chosen printer's printable area, replacing the A4
        /// size set in BuildDocument.
        /// </summary>
        public void Print()
        {
            var printDialog = new PrintDialog
            {
                PrintTicket =
                {
                    PageOrientation = System.Printing.PageOrientation.Portrait
                }
            };

            if (printDialog.ShowDialog() == true)
            {
                Document.PageHeight = printDialog.PrintableAreaHeight;
                Document.PageWidth = printDialog.PrintableAreaWidth;
                Document.ColumnGap = 0;
                // One column spanning the whole width inside the padding, so the content is not
                // split into columns.
                Document.ColumnWidth = Document.PageWidth - Document.ColumnGap
                                       - Document.PagePadding.Left - Document.PagePadding.Right;

                printDialog.PrintDocument(((IDocumentPaginatorSource)Document).DocumentPaginator, "Farm Manager Print Timesheets");
            }
        }

        public void Email()
        {
            // Uses the current filter text, even if DoFilter has not been run since that text
            // changed.
            var sheets = FilterTimesheets(timesheets, filter);
            var model = new WagesPayslipViewModel<Timesheet>(store, emailService);
            // Passes this instance as the IDocumentBuilder<Timesheet>, together with the filtered
            // sheets and the email setting.
            model.ShowForEmail(sheets, setting, this, null, "timesheet", "EmailTimesheet");
        }

        public void View()
        {
            // The sentinel maps to null, meaning all work types.
            var workType = ReferenceEquals(SelectedType, all) ? null : SelectedType;
            // Times are stripped from both dates. Nothing happens if no Load callback is assigned.
            this.Load?.Invoke(FromDate.Date, ToDate.Date, workType);
        }

        /// <summary>
        /// Receives from date, to date and work type (null for everyone). Called by View.
        /// </summary>
        public Action<DateTime, DateTime, WorkTypeData> Load { get; set; }

        /// <summary>
        /// Uses the stored date range and the current toggle values, not any values passed by the
        /// caller.
        /// </summary>
        public FlowDocument BuildDocument(IEnumerable<Timesheet> records)
        {
            var document = TimesheetPrinter.Print(records, fromDate, toDate, ShowBreaks, ShowSigningBox);
            document.Background = new SolidColorBrush(Colors.White);
            // Takes the A4 size from the paper list of the default printer settings. If A4 is not
            // listed, the size set by TimesheetPrinter stays.
            var settings = new System.Drawing.Printing.PrinterSettings();
            foreach (System.Drawing.Printing.PaperSize paper in settings.PaperSizes)
            {
                if (paper.Kind == System.Drawing.Printing.PaperKind.A4)
                {
                    document.PageWidth = paper.Width;
                    document.PageHeight = paper.Height;
                }
            }
            // Same single full-width column layout as in Print.
            document.ColumnGap = 0;
            document.ColumnWidth = document.PageWidth - document.ColumnGap
                                   - document.PagePadding.Left - document.PagePadding.Right;
            return document;
        }
    }
}
