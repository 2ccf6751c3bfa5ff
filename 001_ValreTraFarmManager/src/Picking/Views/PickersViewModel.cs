/*
 * Backs the pickers screen. It keeps the full picker list in allPickers and the displayed,
 * possibly filtered, subset in the bound Pickers collection, and re-sorts both by Sticker after
 * adds and edits. ShowPickers must run first, since the other members read allPickers, Pickers and
 * worktypes. Adding, editing and reactivating all pass level-2 authentication before opening a
 * modal or raising ReactivatePicker, and the modals report back through the PickerAdded,
 * PickerUpdated and PickerRemoved callbacks. Filtering matches on a background task and applies
 * results on the UI thread, while printing, barcode printing and CSV export all use the displayed
 * subset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Models;
using ValreTra.FarmManager.Printing;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Shell.Views;
using ValreTra.FarmManager.UI;
using Microsoft.Win32;
using CsvHelper;

namespace ValreTra.FarmManager.Picking.Views {
    public class PickersViewModel : ViewModelBase, IPickersView {
        /// <summary>
        /// Full, unfiltered list: every Filter change rebuilds Pickers from it, and the add and
        /// update modals take their suggestions from it.
        /// </summary>
        private List<PickerData> allPickers;
        private List<WorkTypeData> worktypes;
        /// <summary>
        /// Holds only the pickers that pass the current Filter. ShowPickers and SortPickers replace
        /// the instance, so each replacement must raise a change notification.
        /// </summary>
        public ObservableCollection<PickerData> Pickers { get; private set; }

        public override string Title {
            get { return Locale.Current.GetText("PICKING_PICKERS"); }
        }

        public override void Show() {
            base.Show();
            shell.ResetContentPanel(true);
            shell.ShowInContentPanel(this, true);
        }

        /// <summary>
        /// Pickers gets its own collection of the same items, while allPickers keeps the caller's
        /// list reference until SortPickers swaps in a new list. An empty list opens the add flow
        /// at once.
        /// </summary>
        public void ShowPickers(List<PickerData> pickers, List<WorkTypeData> worktypes) {
            Pickers = new ObservableCollection<PickerData>(pickers);
            allPickers = pickers;
            this.worktypes = worktypes;
            NotifyOfPropertyChange(() => Pickers);
            if (pickers != null && pickers.Count == 0) {
                Add();
            }
        }

        private bool _ShowPrintBarcodes;
        public bool ShowPrintBarcodes {
            get => _ShowPrintBarcodes;
            set {
                if (value.Equals(_ShowPrintBarcodes))
                    return;
                _ShowPrintBarcodes = value;
                NotifyOfPropertyChange(() => ShowPrintBarcodes);
            }
        }

        /// <summary>
        /// Passes a copy of only the displayed pickers, so an active Filter limits which barcodes
        /// are printed.
        /// </summary>
        public void PrintBarcodes() {
            var vm = new PrintPickerBarcodesViewModel();
            vm.Show(Pickers.ToList());
        }

        public event Action ReactivatePicker;

        /// <summary>
        /// ReactivatePicker is raised only after level-2 authentication succeeds. The handler is
        /// copied to a local first, so an unsubscribe between the null check and the call cannot
        /// null it.
        /// </summary>
        public void Reactivate() {
            var authenticateWindow = new AuthenticateViewModel();
            authenticateWindow.ShowLevel2(valid => {
                if (!valid)
                    return;

                var handler = ReactivatePicker;
                if (handler != null) {
                    handler();
                }
            });
        }

        public void Add() {
            var authenticateWindow = new AuthenticateViewModel();
            authenticateWindow.ShowLevel2(valid => {
                if (!valid)
                    return;

                // Suggestions come from allPickers, so they cover every picker whatever the
                // filter; Distinct keeps one entry per value, a null one included.
                shell.ShowInModal(new AddPickerViewModel(PickerAdded, worktypes, allPickers.Select(p => p.Team).Distinct().ToList(), allPickers.Select(p => p.Language).Distinct().ToList(), allPickers.Select(p => p.Nationality).Distinct().ToList()), true);
            });
        }

        /// <summary>
        /// The new picker goes into both lists, so it appears in the view even when it does not
        /// match the current Filter.
        /// </summary>
        private void PickerAdded(PickerData picker) {
            allPickers.Add(picker);
            Pickers.Add(picker);
            SortPickers();
        }

        /// <summary>
        /// Sticker is a string, so the order is text order: stickers "9", "10" and "100" sort as
        /// "10", "100", "9". The explicit notification is needed because the binding still points
        /// at the old collection.
        /// </summary>
        private void SortPickers() {
            Pickers = Pickers.OrderBy(p => p.Sticker).ToObservableCollection();
            allPickers = allPickers.OrderBy(p => p.Sticker).ToList();
            NotifyOfPropertyChange(() => Pickers);
        }

        /// <summary>
        /// The picker argument is unused; re-sorting moves the row if its Sticker changed.
        /// </summary>
        private void PickerUpdated(PickerData picker) {
            SortPickers();
        }

        /// <summary>
        /// Removal goes by equality, and a picker missing from either list is simply skipped there.
        /// </summary>
        private void PickerRemoved(PickerData picker) {
            allPickers.Remove(picker);
            Pickers.Remove(picker);
        }

        private PickerData selectedPicker;
        public PickerData SelectedPicker {
            get => selectedPicker;
            set {
                if (Equals(value, selectedPicker))
                    return;
                selectedPicker = value;
                NotifyOfPropertyChange(() => SelectedPicker);
                // Only a non-null selection opens the update flow, so the reset to null below does
                // not reopen it.
                if (selectedPicker != null)
                    PickerSelected(selectedPicker);

                // After 200 ms the selection is cleared on the UI thread, so the same row can be
                // clicked again; otherwise the equality check above would ignore a repeat click.
                // The reset re-enters this setter with null, which starts one more timer, and that
                // check drops its second null.
                Task.Factory.StartNew(() => Thread.Sleep(200)).ContinueWith((t) => {
                    PickerData result = null;
                    SelectedPicker = null;
                    return result;
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        public void PickerSelected(PickerData picker) {
            var authenticateWindow = new AuthenticateViewModel();
            authenticateWindow.ShowLevel2(valid => {
                if (!valid)
                    return;

                shell.ShowInModal(new UpdatePickerViewModel(picker, worktypes, allPickers.Select(p => p.Team).Distinct().ToList(), allPickers.Select(p => p.Language).Distinct().ToList(), allPickers.Select(p => p.Nationality).Distinct().ToList(), PickerUpdated, PickerRemoved), true);
            });
        }

        private string filter;
        private int filterSearch;
        public string Filter {
            get => filter;
            set {
                if (value == filter)
                    return;

                filter = value;
                // Each change takes a new number from filterSearch. A background search keeps the
                // number it started with, and its results apply only if no later change has taken
                // another.
                var search = ++filterSearch;
                NotifyOfPropertyChange(() => Filter);

                // The list empties at once, so old matches disappear while a search runs.
                Pickers.Clear();

                if (string.IsNullOrWhiteSpace(filter)) {
                    // A blank or whitespace filter restores every picker synchronously, with no
                    // background task.
                    allPickers.ForEach(Pickers.Add);
                }
                else {
                    // Matching is a lower-cased substring test on Sticker, Forename and Surname;
                    // for example, a filter of "12" matches sticker "A123".
                    var f = filter.ToLower();

                    // The task searches a copy of allPickers, so adds or removals on the UI thread
                    // cannot change the list while it is being enumerated.
                    var pkrs = new List<PickerData>(allPickers);

                    // Fast typing can start several searches, so only the latest one's results
                    // are shown.
                    new TaskFactory<List<PickerData>>().StartNew(() => {
                        var matches = new List<PickerData>();
                        pkrs.ForEach(p => {
                            if (p.Sticker.ToLower().Contains(f) ||
                                p.Forename.ToLower().Contains(f) ||
                                p.Surname.ToLower().Contains(f)) {
                                matches.Add(p);
                            }
                        });
                        return matches;
                    }).ContinueWith((t) => {
                        if (search == filterSearch)
                            t.Result.ForEach(Pickers.Add);
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
        }

        /// <summary>
        /// Team, Language and Nationality columns appear only if at least one displayed picker has
        /// a non-blank value. With no teams but some languages, the table has 6 columns: Sticker,
        /// Forename, Surname, work type, start date and language.
        /// </summary>
        public void Print() {
            var hasTeam = CheckIfTeamsDefined(Pickers);
            var hastLanguage = Pickers.Any(p => !string.IsNullOrWhiteSpace(p.Language));
            var hasNationality = Pickers.Any(p => !string.IsNullOrWhiteSpace(p.Nationality));

            var doc = new FlowDocument {
                FontSize = 11
            };

            var table = new Table();
            doc.Blocks.Add(table);
            table.CellSpacing = 0;

            if (hasTeam)
                table.Columns.Add(new TableColumn());

            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());

            if (hastLanguage)
                table.Columns.Add(new TableColumn());

            if (hasNationality)
                table.Columns.Add(new TableColumn());

            var rowGroup = new TableRowGroup();
            table.RowGroups.Add(rowGroup);

            // Header and rows receive the same three flags, so every row has as many cells as the
            // table has columns.
            rowGroup.Rows.Add(BuildHeader(hasTeam, hastLanguage, hasNationality));

            foreach (var picker in Pickers) {
                rowGroup.Rows.Add(BuildRow(picker, hasTeam, hastLanguage, hasNationality));
            }

            var preview = new PrintPreview();
            preview.Show(doc, PageOrientation.Portrait, true);
        }

        /// <summary>
        /// Exports the displayed pickers, not allPickers, so an active Filter limits the file.
        /// </summary>
        public void Export() {
            var pickers = Pickers;

            List<EmployeeExportModel> export = new List<EmployeeExportModel>();
            foreach (var pickerData in pickers) {
                var model = new EmployeeExportModel();
                model.EmployeeId = pickerData.Sticker;
                model.Reference = pickerData.Reference;
                model.ForeName = pickerData.Forename;
                model.Surname = pickerData.Surname;
                model.StartDate = pickerData.StartDate;
                model.ServiceDuration = pickerData.ServiceDuration;
                model.Email = pickerData.Email;
                model.Team = pickerData.Team;
                model.Nationality = pickerData.NationalityName;
                model.Language = pickerData.LanguageName;
                model.WorkType = pickerData.WorkTypeName;
                export.Add(model);
            }

            // Overwriting an existing file asks for confirmation, and AddExtension appends .csv
            // when the typed name has no extension.
            SaveFileDialog sd = new SaveFileDialog {
                OverwritePrompt = true,
                AddExtension = true,
                CheckFileExists = false,
                CheckPathExists = true,
                Filter = "csv files (*.csv)|*.csv"
            };

            bool? showDialog = sd.ShowDialog();
            if (showDialog.GetValueOrDefault(false)) {
                try {
                    // Append false truncates an existing file. CsvHelper gets the current UI
                    // culture for formatting values, and its leaveOpen argument of false makes it
                    // close the StreamWriter when disposed.
                    using (StreamWriter writer = new StreamWriter(sd.FileName, false)) {
                        using (var csvWriter = new CsvWriter(writer, System.Globalization.CultureInfo.CurrentUICulture, false)) {
                            csvWriter.WriteRecords(export);
                        }
                    }
                }
                catch {
                    MessageBox.Show("There was a problem saving the file. If the file exists and is open in another application close this application and try again.", "Problem saving", MessageBoxButton.OK);
                }
            }
        }

        private bool CheckIfTeamsDefined(ObservableCollection<PickerData> pickers) {
            foreach (var pickerData in pickers) {
                if (!string.IsNullOrWhiteSpace(pickerData.Team)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Cell order must match BuildHeader exactly. The first cell, Team when present and
        /// otherwise Sticker, gets the first-column border and the rest get the normal border.
        /// ToShortDateString formats the start date in the current culture.
        /// </summary>
        private TableRow BuildRow(PickerData pickerData, bool hasTeam, bool hasLanguage, bool hasNationality) {
            var row = new TableRow();

            if (hasTeam) {
                row.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.Team))).ApplyFirstColumnBorder());
                row.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.Sticker))).ApplyBorder());
            }
            else {
                row.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.Sticker))).ApplyFirstColumnBorder());
            }
            row.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.Forename))).ApplyBorder());
            row.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.Surname))).ApplyBorder());
            row.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.WorkTypeName))).ApplyBorder());
            row.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.StartDate.ToShortDateString()))).ApplyBorder());
            if (hasLanguage) {
                row.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.LanguageName))).ApplyBorder());
            }
            if (hasNationality) {
                row.Cells.Add(new TableCell(new Paragraph(new Run(pickerData.NationalityName))).ApplyBorder());
            }
            return row;
        }

        /// <summary>
        /// Mirrors BuildRow cell for cell, with headings fetched from Locale by key and header
        /// borders in place of row borders.
        /// </summary>
        private TableRow BuildHeader(bool hasTeam, bool hasLanguage, bool hasNationality) {
            var row = new TableRow();
            if (hasTeam) {
                row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("EMPLOYEE_TEAM")))).ApplyFirstColumnHeaderBorder());
                row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("EMPLOYEE_ID")))).ApplyHeaderBorder());
            }
            else {
                row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("EMPLOYEE_ID")))).ApplyFirstColumnHeaderBorder());
            }

            row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("EMPLOYEE_FORENAME")))).ApplyHeaderBorder());
            row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("EMPLOYEE_SURNAME")))).ApplyHeaderBorder());
            row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("EMPLOYEE_WORKTYPE")))).ApplyHeaderBorder());
            row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("EMPLOYEE_START_DATE")))).ApplyHeaderBorder());
            if (hasLanguage) {
                row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("EMPLOYEE_LANGUAGE")))).ApplyHeaderBorder());
            }
            if (hasNationality) {
                row.Cells.Add(new TableCell(new Paragraph(new Run(Locale.Current.GetText("EMPLOYEE_NATIONALITY")))).ApplyHeaderBorder());
            }
            return row;
        }
    }
}
