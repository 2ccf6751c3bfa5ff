/*
 * Reads a CSV file of sticker numbers and hours, matches each row to a known picker and offers the
 * result for import on a chosen date. Show(List<PickerData>) must run before SelectFile, since
 * rows only match pickers already indexed by numeric sticker. SelectFile fills Data, which enables
 * CanDoImport. DoImport then raises the Import event with the date and a copy of the rows.
 */
namespace ValreTra.FarmManager.Attendance.Views
{
    using Caliburn.Micro;
    using ValreTra.FarmManager.Infrastructure;
    using ValreTra.FarmManager.Picking.Data;
    using ValreTra.FarmManager.Picking.Service;
    using ValreTra.FarmManager.UI;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Forms;

    public class ImportTimeViewModel : ViewModelBase, IImportTimeView
    {
        /// <summary>
        /// Keyed by the sticker parsed as an integer, so a sticker such as "007" is found by the
        /// file id 7. When two stickers parse to the same number the later picker wins, and
        /// non-numeric stickers are left out.
        /// </summary>
        private readonly Dictionary<int, PickerData> pickers = new Dictionary<int, PickerData>();
        private List<Tuple<PickerData, int>> data;

        public override string Title
        {
            get
            {
                return "Import Time";
            }
        }

        public event Action<DateTime, List<Tuple<PickerData, int>>> Import;

        public DateTime Date { get; set; }

        public override void Show()
        {
            base.Show();

            this.Date = DateTime.Now.Date;
            this.NotifyOfPropertyChange("Date");
            this.shell.ResetContentPanel(true);
            this.shell.ShowInContentPanel(this, true);
        }

        public List<Tuple<PickerData, int>> Data
        {
            get
            {
                return this.data;
            }
            set
            {
                if (this.data != value)
                {
                    this.data = value;
                    this.NotifyOfPropertyChange("Data");
                    this.NotifyOfPropertyChange("CanDoImport");
                }
            }
        }

        public void Show(List<Tuple<PickerData, int>> d)
        {
            this.Data = d;
            this.NotifyOfPropertyChange("CanDoImport");
        }

        public void Show(List<PickerData> pkrs)
        {
            foreach (PickerData p in pkrs)
            {
                int s;
                if (int.TryParse(p.Sticker, out s))
                {
                    this.pickers[s] = p;
                }
            }
        }

        public bool CanDoImport
        {
            get
            {
                // Import needs a date other than DateTime.MinValue and at least one matched row.
                return this.Date != DateTime.MinValue && this.Data != null && this.Data.Count > 0;
            }
            set
            {}
        }

        public void DoImport()
        {
            // Handlers get their own copy of the list, so changes they make don't alter Data.
            List<Tuple<PickerData, int>> results = new List<Tuple<PickerData, int>>(this.Data);
            if (this.Import != null)
            {
                this.Import(this.Date, results);
            }
        }

        public void SelectFile()
        {
            try
            {
                var ofd = new OpenFileDialog();
                ofd.CheckFileExists = true;
                ofd.DefaultExt = "*.csv";
                ofd.Filter = "csv files |*.csv";
                ofd.Multiselect = false;
                var res = ofd.ShowDialog();
                if (res == DialogResult.OK && !string.IsNullOrWhiteSpace(ofd.FileName))
                {
                    var l = new List<Tuple<PickerData, int>>();
                    var select = ofd.FileName;
                    var lns = File.ReadAllLines(select);
                    foreach (var ln in lns)
                    {
                        var parts = ln.Split(',');
                        int pickerId;
                        decimal hours;
                        PickerData picker;
                        // Rows whose id or hours don't parse, or whose id has no picker, are
                        // skipped silently.
                        if (int.TryParse(parts[0], out pickerId) && decimal.TryParse(parts[1], out hours) && this.pickers.TryGetValue(pickerId, out picker))
                        {
                            // Hours become whole minutes, truncated: "12,7.5" gives picker 12 with
                            // 450 minutes, and 7.99 hours gives 479.
                            l.Add(new Tuple<PickerData, int>(picker, (int)(hours * 60)));
                        }
                    }
                    // The new list replaces any earlier file's rows instead of adding to them.
                    this.Data = l;
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading or parsing the file lands here and leaves Data as it
                // was.
                Infrastructure.LogManager.Log<ImportTimeViewModel>(ex);
                System.Windows.Forms.MessageBox.Show("Problem when importing time.");
            }
        }

        public override void Close()
        {
            base.Close();
            UI.Navigator.Go("Picking/PickingRate/Start");
        }
    }
}
