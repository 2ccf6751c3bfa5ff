/*
 * Holds the wages screen's state and turns user actions into events. Choosing a period raises
 * LoadPayPeriod, a date-range search raises LoadDateRange, and a period made in the new period
 * dialog raises PayPeriodCreated. The Show overloads hand periods and records back to the screen
 * for display. The Records setter refreshes the Can flags that depend on the rows, so every new
 * list has to be assigned through it. Printouts and payslips take their period bounds from the
 * selected period, or from FromDate and ToDate while a date search is on or no period is chosen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Documents;
using CsvHelper;
using FarmManager.Standard.Configuration.Entities;
using Microsoft.Win32;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Printing;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// The wages screen: pay periods and the loaded period's pay records (the controller appends a
    /// totals row), with new periods, rollback, bank holiday pay, payslips and the wage reports.
    /// </summary>
    public class WagesViewModel : ViewModelBase, IWagesView, IDocumentBuilder<PayRecordData>
    {
        /// <summary>
        /// Used to save print options and to roll back a period, and passed on to the new pay
        /// period dialog.
        /// </summary>
        private readonly IRequestDispatcher dispatcher;
        private List<PayPeriodData> payPeriods = new List<PayPeriodData>();
        private PayPeriodData selectedPayPeriod;
        private List<PayRecordData> records = new List<PayRecordData>();
        private PayRecordData selectedRecord;
        /// <summary>
        /// The default range is the last seven days ending today, for example the 4th to the 10th
        /// when today is the 10th.
        /// </summary>
        private DateTime fromDate = DateTime.Now.Date.AddDays(-6);
        private DateTime toDate = DateTime.Now.Date;
        private bool doDateSearch;
        /// <summary>
        /// This stays true until SetAllowShowTime is called with a value other than "Y".
        /// </summary>
        private bool allowShowTime = true;
        /// <summary>
        /// This is the length of a new pay period in days, handed to the new pay period dialog, and
        /// it falls back to 7.
        /// </summary>
        private int payPeriodDuration = 7;
        private bool strictMode;
        /// <summary>
        /// These options are replaced by SetOptions or by the options dialog, and BuildDocument
        /// reads them when payslips are built.
        /// </summary>
        private PayslipPrintOptions options = new PayslipPrintOptions();
        /// <summary>
        /// This is null until SetConfigurationSettings is called, and emailing payslips is
        /// unavailable until then.
        /// </summary>
        private Setting setting;

        public WagesViewModel(IRequestDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public override string Title
        {
            get { return Locale.Current.GetText("PICKING_WAGES"); }
        }

        public event Action<DateTime, DateTime> LoadDateRange;
        public event Action<PayPeriodData> LoadPayPeriod;
        public event Action<PayPeriodData> PayPeriodCreated;

        public List<PayPeriodData> PayPeriods
        {
            get { return payPeriods; }
            set
            {
                payPeriods = value;
                NotifyOfPropertyChange(() => PayPeriods);
            }
        }

        /// <summary>
        /// Choosing a period loads its saved pay records.
        /// </summary>
        public PayPeriodData SelectedPayPeriod
        {
            get { return selectedPayPeriod; }
            set
            {
                // Without this guard, setting the same period again would raise a second load of
                // its records.
                if (Equals(value, selectedPayPeriod))
                    return;

                selectedPayPeriod = value;
                NotifyOfPropertyChange(() => SelectedPayPeriod);
                NotifyOfPropertyChange(() => CanRollback);
                NotifyOfPropertyChange(() => CanAddBankHoliday);

                // Clearing the selection, as Rollback does, loads nothing and leaves the shown
                // records in place.
                if (selectedPayPeriod != null)
                {
                    // Choosing a period leaves date-search mode, which also disables Generate and
                    // lets saved records open for editing.
                    DoDateSearch = false;
                    LoadPayPeriod?.Invoke(selectedPayPeriod);
                }
            }
        }

        public List<PayRecordData> Records
        {
            get { return records; }
            set
            {
                records = value;
                NotifyOfPropertyChange(() => Records);
                NotifyOfPropertyChange(() => CanPrint);
                NotifyOfPropertyChange(() => CanPrintPayslips);
                NotifyOfPropertyChange(() => CanEmailPayslips);
                NotifyOfPropertyChange(() => CanExport);
                NotifyOfPropertyChange(() => CanAddBankHoliday);
            }
        }

        /// <summary>
        /// Choosing a saved record opens it for editing; the totals row and generated records,
        /// which have no key yet, open nothing.
        /// </summary>
        public PayRecordData SelectedRecord
        {
            get { return selectedRecord; }
            set
            {
                selectedRecord = value;
                NotifyOfPropertyChange(() => SelectedRecord);

                // In date-search mode no row opens, even one that has a key.
                if (value != null && value.Guid != Guid.Empty && !DoDateSearch)
                {
                    Navigator.Go("Picking/PayRecord/Edit/{0}", value.Guid);
                }
            }
        }

        public DateTime FromDate
        {
            get { return fromDate; }
            set
            {
                fromDate = value;
                NotifyOfPropertyChange(() => FromDate);
            }
        }

        public DateTime ToDate
        {
            get { return toDate; }
            set
            {
                toDate = value;
                NotifyOfPropertyChange(() => ToDate);
            }
        }

        /// <summary>
        /// On: records are worked out for the date range without saving a pay period.
        /// </summary>
        public bool DoDateSearch
        {
            get { return doDateSearch; }
            set
            {
                doDateSearch = value;
                NotifyOfPropertyChange(() => DoDateSearch);
                // CanGenerate simply mirrors this flag, so Generate only works while a date search
                // is on.
                NotifyOfPropertyChange(() => CanGenerate);
            }
        }

        public bool AllowShowTime
        {
            get { return allowShowTime; }
            set
            {
                allowShowTime = value;
                NotifyOfPropertyChange(() => AllowShowTime);
            }
        }

        /// <summary>
        /// The value is read-only here and is changed only through SetPayPeriodStrictMode, which
        /// also raises the notice.
        /// </summary>
        public bool StrictMode
        {
            get { return strictMode; }
        }

        public PayslipPrintOptions Options
        {
            get { return options; }
        }

        public void Display()
        {
            this.shell.ResetContentPanel(true);
            this.shell.ShowInContentPanel(this, true);
        }

        public void Show(PayPeriodData period)
        {
            // A new period goes to the top of the list and is loaded.
            PayPeriods = new[] { period }.Concat(PayPeriods).ToList();
            // The selection goes through the property, so a period that differs from the current
            // one raises LoadPayPeriod.
            SelectedPayPeriod = period;
        }

        public void Show(List<PayPeriodData> payPeriods)
        {
            // The list is replaced while the selection is kept as it is.
            PayPeriods = payPeriods;
        }

        public void Show(List<PayRecordData> records)
        {
            // The controller passes the same list each time, so a copy makes the change visible.
            Records = new List<PayRecordData>(records);
        }

        public void SetOptions(PayslipPrintOptions payslipPrintOptions)
        {
            // A null argument keeps the current options, and no change notice is raised either
            // way.
            if (payslipPrintOptions != null)
                options = payslipPrintOptions;
        }

        public void SetAllowShowTime(string val)
        {
            // Only "Y" in any letter case turns showing time on; any other value, including null,
            // turns it off.
            AllowShowTime = string.Equals("Y", val, StringComparison.OrdinalIgnoreCase);
        }

        public void SetPayPeriodDuration(string val)
        {
            int days;
            // For example, "14" gives 14 days, while "0", "-3", "abc" or null all give 7.
            payPeriodDuration = int.TryParse(val, out days) && days > 0 ? days : 7;
        }

        public void SetPayPeriodStrictMode(bool strictMode)
        {
            this.strictMode = strictMode;
            NotifyOfPropertyChange(() => StrictMode);
        }

        public void SetConfigurationSettings(Setting setting)
        {
            this.setting = setting;
            // Emailing payslips needs these settings, so its Can flag is refreshed here.
            NotifyOfPropertyChange(() => CanEmailPayslips);
        }

        /// <summary>
        /// Opens the new pay period dialog after the latest period; the created period is handed to
        /// the controller.
        /// </summary>
        public void RunWages()
        {
            // This finds the latest period by start date, or null when there are none, for the
            // dialog to follow on from.
            var last = PayPeriods.OrderByDescending(p => p.StartDate).FirstOrDefault();
            var vm = new NewPayPeriodViewModel(last, p => PayPeriodCreated?.Invoke(p), dispatcher, payPeriodDuration);
            shell.ShowInModal(vm, true);
        }

        public bool CanGenerate
        {
            get { return DoDateSearch; }
        }

        public void Generate()
        {
            // The time parts are dropped, so the range runs from midnight of FromDate to midnight
            // of ToDate.
            LoadDateRange?.Invoke(FromDate.Date, ToDate.Date);
        }

        private List<PayRecordData> PayRecords
        {
            // The totals row the controller appends has no picker.
            get { return Records.Where(r => r.PickerGuid != Guid.Empty).ToList(); }
        }

        private DateTime PeriodStart
        {
            // For example, with a date search on and FromDate on the 4th, this gives the 4th; with
            // it off and a period from the 1st to the 7th selected, it gives the 1st.
            get { return DoDateSearch || SelectedPayPeriod == null ? FromDate.Date : SelectedPayPeriod.StartDate; }
        }

        private DateTime PeriodEnd
        {
            get { return DoDateSearch || SelectedPayPeriod == null ? ToDate.Date : SelectedPayPeriod.EndDate; }
        }

        private PayPeriodData ShownPeriod
        {
            // This is null during a date search, so the printouts and payslips get no saved
            // period.
            get { return DoDateSearch ? null : SelectedPayPeriod; }
        }

        public bool CanPrint
        {
            get { return Records.Count > 0; }
        }

        public void Print()
        {
            // Printing uses every shown row, the totals row included, while the payslips use
            // PayRecords, which leaves it out.
            var records = Records;
            var document = PayRecordPrinter.Build(records, PeriodStart, PeriodEnd, ShownPeriod,
                true, AllowShowTime, true, true, !DoDateSearch, true, true, true);
            var preview = new PrintPreview();
            preview.Show(document, PageOrientation.Landscape, true);
        }

        public bool CanPrintPayslips
        {
            get { return Records.Count > 0; }
        }

        public void PrintPayslips()
        {
            var vm = ServiceLocator.Current.GetInstance<WagesPayslipViewModel<PayRecordData>>();
            // ShowOptions is passed along so the payslip screen can open the print options dialog.
            vm.ShowForPrint(PayRecords, this, ShowOptions);
        }

        public bool CanEmailPayslips
        {
            // This needs both rows and the configuration settings.
            get { return Records.Count > 0 && setting != null; }
        }

        public void EmailPayslips()
        {
            var vm = ServiceLocator.Current.GetInstance<WagesPayslipViewModel<PayRecordData>>();
            vm.ShowForEmail(PayRecords, setting, this, ShowOptions);
        }

        public FlowDocument BuildDocument(IEnumerable<PayRecordData> records)
        {
            // The payslip screen calls this through IDocumentBuilder, so the bounds and options
            // are read at that moment rather than when the screen opened.
            return PayslipPrinter.Build(records, PeriodStart, PeriodEnd, ShownPeriod, options);
        }

        private void ShowOptions()
        {
            var vm = new WagesPrintOptionsViewModel();
            // The chosen options take effect at once and are also sent off to be stored; nothing
            // is done with the store's outcome.
            vm.Show(options, o =>
            {
                options = o;
                dispatcher.Execute<SavePayslipPrintOptionsRequest, SavePayslipPrintOptionsResponse>(new SavePayslipPrintOptionsRequest(o), (req, res, ex) => { });
            });
            shell.ShowInModal(vm, true);
        }

        public bool CanExport
        {
            get { return Records.Count > 0; }
        }

        /// <summary>
        /// Writes one line per shown record (the totals row included) to a CSV file.
        /// </summary>
        public void Export()
        {
            // The dialog asks before overwriting a file and adds the .csv extension when it is
            // missing.
            var sd = new SaveFileDialog
            {
                OverwritePrompt = true,
                AddExtension = true,
                CheckPathExists = true,
                Filter = "csv files (*.csv)|*.csv"
            };

            // A cancelled or closed dialog gives null or false, and then nothing is written.
            if (!sd.ShowDialog().GetValueOrDefault(false))
                return;

            try
            {
                // The false argument overwrites an existing file instead of appending to it, and
                // the CSV writer formats its values by the current UI culture.
                using (var writer = new StreamWriter(sd.FileName, false))
                using (var csv = new CsvWriter(writer, CultureInfo.CurrentUICulture, false))
                {
                    // The anonymous type's property names become the header, in this order, and
                    // DecimalHours is written under the heading Hours.
                    csv.WriteRecords(Records.Select(r => new
                    {
                        r.Sticker,
                        r.Forename,
                        r.Surname,
                        r.Reference,
                        Hours = r.DecimalHours,
                        r.TotalWeight,
                        r.Value,
                        r.BonusValue,
                        r.StatutoryValue,
                        r.TopUp,
                        r.Variance,
                        r.ActualPay
                    }));
                }
            }
            catch
            {
                // Any failure while opening or writing the file ends here, with only this message
                // shown.
                MessageBox.Show("There was a problem saving the file. If the file exists and is open in another application close this application and try again.", "Problem saving", MessageBoxButton.OK);
            }
        }

        public bool CanAddBankHoliday
        {
            // This needs a saved period with rows, and is never available during a date search.
            get { return !DoDateSearch && SelectedPayPeriod != null && Records.Count > 0; }
        }

        public void AddBankHoliday()
        {
            var vm = ServiceLocator.Current.GetInstance<BankHolidayViewModel>();
            // The records are passed without the totals row.
            vm.Show(PayPeriods, SelectedPayPeriod, PayRecords);
        }

        public bool CanRollback
        {
            get { return SelectedPayPeriod != null; }
        }

        /// <summary>
        /// Removes the chosen pay period with its records once the user confirms.
        /// </summary>
        public void Rollback()
        {
            // The period is captured before the prompt, so the callback removes the confirmed
            // period even if the selection changes while the request runs.
            var period = SelectedPayPeriod;
            if (MessageBox.Show("Roll back the pay period " + period.StartDate.ToShortDateString() + " - " + period.EndDate.ToShortDateString() + "?", "Rollback", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                return;

            dispatcher.Execute<RollbackPayPeriodRequest, RollbackPayPeriodResponse>(new RollbackPayPeriodRequest(period), (req, res, ex) =>
            {
                // On failure the period list and the records stay as they were.
                if (ex != null)
                {
                    MessageBox.Show("The pay period could not be rolled back.", "Rollback", MessageBoxButton.OK);
                    return;
                }

                // Clearing the selection first triggers no load, because the setter only loads a
                // non-null period.
                SelectedPayPeriod = null;
                // The period is matched by Guid, so this still works if the list holds a different
                // object for the same period.
                PayPeriods = PayPeriods.Where(p => p.Guid != period.Guid).ToList();
                // An empty list turns off printing, export and bank holiday pay through the
                // Records setter.
                Records = new List<PayRecordData>();
            });
        }

        /// <summary>
        /// Each report screen is reached by its route, and no period or records are passed to it.
        /// </summary>
        public void PrintReferencePeriodSummary()
        {
            Navigator.Go("Picking/WagesReports/ShowReferencePeriodSummary");
        }

        public void PrintReferencePeriodTimesheets()
        {
            Navigator.Go("Picking/WagesReports/ShowReferencePeriodTimesheets");
        }

        public void PrintPayPeriodSummary()
        {
            Navigator.Go("Picking/WagesReports/ShowPayPeriodSummary");
        }

        public void PrintPayPeriodTimesheets()
        {
            Navigator.Go("Picking/WagesReports/ShowPayPeriodTimesheets");
        }
    }
}
