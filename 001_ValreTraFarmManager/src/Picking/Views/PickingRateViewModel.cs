/*
 * Backs the picking-rate screen: it requests picking-rate data, receives it back, shows it as a
 * list, a chart and a per-picker drill-down, and exports it to CSV or print preview. Show() must
 * run first, because it builds the settings object that Show(data), SelectedPicker, Generate,
 * Export and Print all read. Show() calls Generate when the date range is valid, and Generate
 * passes the dates, the Show8Weeks flag and the chosen houses to the GetPickingRates delegate.
 * Results come back through Show(List<PickingRate>), which rebuilds Source and the min/max rate
 * properties. ResultsChartVerticalBars rebinds four shared axis instances to swap the chart's
 * orientation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Converters;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.UI;
using Telerik.Charting;
using Telerik.Windows.Controls.ChartView;
using Timer = System.Timers.Timer;
using Telerik.Windows.Data;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Screen view model that reports a picker's output per hour, per weight and per area over a
    /// date range, optionally narrowed to selected houses.
    /// </summary>
    public class PickingRateViewModel : ViewModelBase, IPickingRateView
    {
        /// <summary>
        /// Both dates start at today's date with no time part, so CanGenerate is true as soon as
        /// the screen opens.
        /// </summary>
        private DateTime fromDate = DateTime.Now.Date;
        private DateTime toDate = DateTime.Now.Date;
        /// <summary>
        /// Stays null until Show() creates it, and Show() replaces it with a fresh instance on
        /// every call.
        /// </summary>
        private PickingRateSettings settings;
        /// <summary>
        /// These four axes are created once in the constructor and never replaced. The orientation
        /// methods only move them between the bindable ResultsChart*Axis slots.
        /// </summary>
        private readonly CartesianAxis categoryAxis;
        private readonly CartesianAxis linearAxis;
        private readonly CartesianAxis totalWeightCategoryAxis;
        private readonly CartesianAxis totalWeightLinearAxis;
        private ICollectionView source;
        private ObservableCollection<PickingRate> rates;
        private PickingRate selectedPicker;
        private List<AveragePickingRate> selectedPickerRates;
        private string selectedPickerName;
        private int visibleTab;
        private bool hasTargetWeight;
        private bool hasTargetWeightPerHour;
        private string targetValue;
        private string targetWeight;
        private string targetWeightPerHour;
        /// <summary>
        /// Chooses the authentication ShowSettings asks for. The default "1" means level-1
        /// authentication unless SetPasswordLevel changes it.
        /// </summary>
        private string passwordLevel = "1";
        /// <summary>
        /// The four min/max fields are recalculated from each result set in Show(data) and stay 0
        /// when that set is empty.
        /// </summary>
        private double minWeightRate;
        private double maxWeightRate;
        private double minValueRate;
        private double maxValueRate;
        private bool showingList;
        private bool showingChart;
        private bool showHouses;
        private bool filterByHouse;
        /// <summary>
        /// Read-only and created here, so it is never null. Show(houses) fills it and Generate
        /// reads its selection.
        /// </summary>
        private readonly ObservableCollection<HouseViewModel> houses = new ObservableCollection<HouseViewModel>();
        private bool resultsChartShowValue;
        /// <summary>
        /// These defaults match the vertical layout the constructor applies. Changing
        /// resultsChartVerticalBars here without changing the constructor call would leave the axes
        /// out of step with the flag.
        /// </summary>
        private bool resultsChartShowWeightPerHour = true;
        private bool resultsChartShowWeight;
        private bool resultsChartVerticalBars = true;
        private CartesianAxis resultsChartTotalWeightVerticalAxis;
        private CartesianAxis resultsChartTotalWeightHorizontalAxis;
        private CartesianAxis resultsChartVerticalAxis;
        private CartesianAxis resultsChartHorizontalAxis;
        private readonly Common.Service.IPermissionsService permissionService;

        /// <summary>
        /// Builds the shared axes with localized titles. The total-weight linear axis gets its own
        /// brush and a top/right placement so it can sit beside the main rate axis.
        /// </summary>
        public PickingRateViewModel(Common.Service.IPermissionsService ser)
        {
            permissionService = ser;
            linearAxis = new LinearAxis
            {
                Title = Locale.Current.GetText("PICKING_RATE_RATE"),
            };
            categoryAxis = new CategoricalAxis
            {
                Title = Locale.Current.GetText("PICKING_HARVESTER"),
                LabelFitMode = AxisLabelFitMode.Rotate,
            };
            totalWeightCategoryAxis = new CategoricalAxis
            {
                Title = Locale.Current.GetText("PICKING_HARVESTER"),
                LabelFitMode = AxisLabelFitMode.Rotate,
            };
            totalWeightLinearAxis = new LinearAxis
            {
                ElementBrush = (Brush)new BrushConverter().ConvertFrom("#FF8CC221"),
                VerticalLocation = AxisVerticalLocation.Top,
                HorizontalLocation = AxisHorizontalLocation.Right,
            };

            // Initial values of backing fields raise no change notifications, so the vertical axis
            // layout has to be applied explicitly here.
            SetResultsChartVertical();
        }

        /// <summary>
        /// Clearing all four slots before reassigning means no axis instance is bound to two slots
        /// at once while the same objects move between horizontal and vertical. In this layout the
        /// total-weight horizontal slot stays null.
        /// </summary>
        private void SetResultsChartVertical()
        {
            ResultsChartHorizontalAxis = null;
            ResultsChartTotalWeightHorizontalAxis = null;
            ResultsChartVerticalAxis = null;
            ResultsChartTotalWeightVerticalAxis = null;

            ResultsChartHorizontalAxis = categoryAxis;
            ResultsChartVerticalAxis = linearAxis;
            ResultsChartTotalWeightVerticalAxis = totalWeightLinearAxis;
            // Category labels run along the horizontal axis in this layout, so they are rotated to
            // fit.
            categoryAxis.LabelFitMode = AxisLabelFitMode.Rotate;
            totalWeightCategoryAxis.LabelFitMode = AxisLabelFitMode.Rotate;
        }

        /// <summary>
        /// Mirror of the vertical layout: the linear axes move to the horizontal slots and the
        /// category axis goes vertical. The total-weight vertical slot stays null.
        /// </summary>
        private void SetResultsChartHorizontal()
        {
            ResultsChartHorizontalAxis = null;
            ResultsChartTotalWeightHorizontalAxis = null;
            ResultsChartVerticalAxis = null;
            ResultsChartTotalWeightVerticalAxis = null;

            ResultsChartHorizontalAxis = linearAxis;
            ResultsChartTotalWeightHorizontalAxis = totalWeightLinearAxis;
            ResultsChartVerticalAxis = categoryAxis;
            // Category labels now stack vertically, so they wrap onto several lines instead of
            // rotating.
            categoryAxis.LabelFitMode = AxisLabelFitMode.MultiLine;
            totalWeightCategoryAxis.LabelFitMode = AxisLabelFitMode.MultiLine;
        }

        /// <summary>
        /// Tab 0 is the list and every positive index is a chart view. Setting 2, as SelectedPicker
        /// does, turns ShowingList off and ShowingChart on. A negative index turns both off.
        /// </summary>
        public int VisibleTab
        {
            get => visibleTab;
            set
            {
                if (value == visibleTab) return;
                visibleTab = value;
                NotifyOfPropertyChange(() => VisibleTab);
                ShowingList = value == 0;
                ShowingChart = value > 0;
            }
        }

        public override string Title
        {
            get { return Locale.Current.GetText("PICKING_RATE"); }
        }

        /// <summary>
        /// Set by the owner of this view model and used by Generate to request data. While it is
        /// null, Generate does nothing.
        /// </summary>
        public System.Action<DateTime, DateTime, bool, List<Houses.Data.HouseData>> GetPickingRates { get; set; }

        /// <summary>
        /// Raises a notification even when the same view is assigned again.
        /// </summary>
        public ICollectionView Source
        {
            get { return source; }
            set
            {
                source = value;
                this.NotifyOfPropertyChange("Source");
            }
        }

        public bool ShowHouses
        {
            get { return showHouses; }
            set
            {
                if (value.Equals(showHouses)) return;
                showHouses = value;
                NotifyOfPropertyChange(() => ShowHouses);
            }
        }

        /// <summary>
        /// Every change of this flag clears the selection of all houses, so Generate sends an empty
        /// house list until the user picks houses again.
        /// </summary>
        public bool FilterByHouse
        {
            get { return filterByHouse; }
            set
            {
                if (value.Equals(filterByHouse)) return;
                filterByHouse = value;
                NotifyOfPropertyChange(() => FilterByHouse);
                foreach (HouseViewModel house in houses) house.IsSelected = false;
            }
        }

        public ObservableCollection<HouseViewModel> Houses
        {
            get { return houses; }
        }

        /// <summary>
        /// Each call resets every display option, so earlier settings changes and
        /// SetShowTimeByDefault calls are overwritten. Show8Weeks starts false, which keeps the
        /// SelectedPicker drill-down inactive until the user enables it.
        /// </summary>
        public override void Show()
        {
            base.Show();
            settings = new PickingRateSettings();
            // Showing money values follows the permission check. ShowValue starts equal to
            // CanShowValue.
            settings.CanShowValue = permissionService.IsAllowed("Picking/PickingRate/AllowShowValue", true);
            settings.ShowArea = true;
            settings.ShowTime = true;
            settings.ShowValue = settings.CanShowValue;
            settings.ShowWeight = true;
            settings.ShowTeam = true;
            settings.ShowValuePerArea = true;
            settings.Show8Weeks = false;
            shell.ResetContentPanel(true);
            shell.ShowInContentPanel(this, true);
            ShowingList = VisibleTab == 0;
            ShowingChart = VisibleTab >= 1;
            // Loads data at once only if the current dates form a valid range.
            if (CanGenerate) Generate();
        }

        /// <summary>
        /// Receives a result set. It requires Show() to have run first because it writes to
        /// settings.
        /// </summary>
        public void Show(List<PickingRate> data)
        {
            // rates is null only before the first result set reaches this instance, so ShowValue
            // is switched off on that first delivery even when permitted. Later deliveries keep
            // whatever the user has chosen.
            if (rates == null) settings.ShowValue = false;
            rates = new ObservableCollection<PickingRate>(data);
            NotifyOfPropertyChange("CanPrint");
            // The area columns appear only if at least one row has a positive area.
            settings.ShowArea = data.Any(d => d.Area > 0);
            // A new view is created for every result set, so sorting or filtering applied to the
            // previous view is not carried over.
            QueryableCollectionView view = new QueryableCollectionView(rates);
            Source = view;

            double min = 0;
            double max = 0;
            double minrate = 0;
            double maxrate = 0;
            // The first row seeds both min and max, so negative or large values are handled
            // without sentinels. For ValuePerHour 12, 30 and 8 the result is Max 30 and Min 8.
            // With no rows all four stay 0.
            bool first = true;
            foreach (PickingRate rate in data)
            {
                if (first)
                {
                    max = rate.ValuePerHour;
                    min = rate.ValuePerHour;
                    minrate = rate.WeightPerHour;
                    maxrate = rate.WeightPerHour;

                    first = false;
                    continue;
                }

                if (rate.ValuePerHour > max) max = rate.ValuePerHour;
                if (rate.ValuePerHour < min) min = rate.ValuePerHour;

                if (rate.WeightPerHour > maxrate)
                    maxrate = rate.WeightPerHour;

                if (rate.WeightPerHour < minrate)
                    minrate = rate.WeightPerHour;
            }

            MaxValueRate = max;
            MinValueRate = min;


            MaxWeightRate = maxrate;
            MinWeightRate = minrate;
        }

        /// <summary>
        /// The parameter shadows the field, so the property is used to reach the collection. Houses
        /// are appended without clearing, so each call adds to what earlier calls added.
        /// </summary>
        public void Show(List<Houses.Data.HouseData> houses)
        {
            houses.ForEach(h => this.Houses.Add(new HouseViewModel { House = h }));
            ShowHouses = true;
        }

        public void SetPasswordLevel(string level)
        {
            passwordLevel = level;
        }

        /// <summary>
        /// Only an exact, case-sensitive "Y" turns the time column on, so "y" or null turns it off.
        /// The call is ignored before Show(), and the next Show() resets ShowTime to true.
        /// </summary>
        public void SetShowTimeByDefault(string val)
        {
            if (settings != null)
            {
                settings.ShowTime = string.Equals("Y", val, StringComparison.InvariantCulture);
            }
        }

        public bool ResultsChartShowValue
        {
            get { return resultsChartShowValue; }
            set
            {
                if (value.Equals(resultsChartShowValue)) return;
                resultsChartShowValue = value;
                NotifyOfPropertyChange(() => ResultsChartShowValue);
            }
        }

        public bool ResultsChartShowWeightPerHour
        {
            get { return resultsChartShowWeightPerHour; }
            set
            {
                if (value.Equals(resultsChartShowWeightPerHour)) return;
                resultsChartShowWeightPerHour = value;
                NotifyOfPropertyChange(() => ResultsChartShowWeightPerHour);
            }
        }

        public bool ResultsChartShowWeight
        {
            get { return resultsChartShowWeight; }
            set
            {
                if (value.Equals(resultsChartShowWeight)) return;
                resultsChartShowWeight = value;
                NotifyOfPropertyChange(() => ResultsChartShowWeight);
            }
        }

        /// <summary>
        /// Each change rebuilds the axis bindings through the matching orientation method, after
        /// the flag's own notification.
        /// </summary>
        public bool ResultsChartVerticalBars
        {
            get
            {
                return resultsChartVerticalBars;
            }
            set
            {
                if (value.Equals(resultsChartVerticalBars)) return;
                resultsChartVerticalBars = value;
                NotifyOfPropertyChange(() => ResultsChartVerticalBars);

                if (value)
                    SetResultsChartVertical();
                else
                    SetResultsChartHorizontal();
            }
        }
        public CartesianAxis ResultsChartTotalWeightVerticalAxis
        {
            get
            {
                return resultsChartTotalWeightVerticalAxis;
            }
            set
            {
                if (Equals(value, resultsChartTotalWeightVerticalAxis)) return;
                resultsChartTotalWeightVerticalAxis = value;
                NotifyOfPropertyChange(() => ResultsChartTotalWeightVerticalAxis);
            }
        }

        public CartesianAxis ResultsChartTotalWeightHorizontalAxis
        {
            get
            {
                return resultsChartTotalWeightHorizontalAxis;
            }
            set
            {
                if (Equals(value, resultsChartTotalWeightHorizontalAxis)) return;
                resultsChartTotalWeightHorizontalAxis = value;
                NotifyOfPropertyChange(() => ResultsChartTotalWeightHorizontalAxis);
            }
        }

        public CartesianAxis ResultsChartVerticalAxis
        {
            get
            {
                return resultsChartVerticalAxis;
            }
            set
            {
                if (Equals(value, resultsChartVerticalAxis)) return;
                resultsChartVerticalAxis = value;
                NotifyOfPropertyChange(() => ResultsChartVerticalAxis);
            }
        }

        public CartesianAxis ResultsChartHorizontalAxis
        {
            get
            {
                return resultsChartHorizontalAxis;
            }
            set
            {
                if (Equals(value, resultsChartHorizontalAxis)) return;
                resultsChartHorizontalAxis = value;
                NotifyOfPropertyChange(() => ResultsChartHorizontalAxis);
            }
        }

        /// <summary>
        /// The drill-down runs only for a non-null selection while Show8Weeks is on, and it needs
        /// settings to exist. It copies the picker's averaged rates, switches to tab 2 and formats
        /// the targets. For example, a TargetWeightPerHour of 45 becomes "45", a space, the weight
        /// unit and "/hr".
        /// </summary>
        public PickingRate SelectedPicker
        {
            get { return selectedPicker; }
            set
            {
                if (Equals(value, selectedPicker)) return;
                selectedPicker = value;
                NotifyOfPropertyChange(() => SelectedPicker);
                if (value != null && settings.Show8Weeks)
                {
                    Rates = value.Rates;
                    SelectedPickerName = value.Picker;
                    VisibleTab = 2;

                    HasTargetWeightPerHour = value.TargetWeightPerHour > 0;
                    HasTargetWeight = value.TargetWeight > 0;
                    TargetWeightPerHour = value.TargetWeightPerHour + " " + WeightUnit + "/hr";
                    TargetWeight = value.TargetWeight + " " + WeightUnit;
                    TargetValue = value.TargetValuePerHour + " " + Currency.ToCurrencyString() + "/hr";

                    // About 100 ms later the selection is cleared on the thread that set it. The
                    // setter ignores a value equal to the current one, so without this reset
                    // clicking the same picker again would not reopen the drill-down. The null
                    // assignment itself skips the drill-down branch.
                    Task.Factory.StartNew(() =>
                        {
                            Thread.Sleep(100);
                        }).ContinueWith(t =>
                            {
                                SelectedPicker = null;
                            }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
        }

        public double MinWeightRate
        {
            get { return minWeightRate; }
            set
            {
                if (value.Equals(minWeightRate)) return;
                minWeightRate = value;
                NotifyOfPropertyChange(() => MinWeightRate);
            }
        }

        public double MaxWeightRate
        {
            get { return maxWeightRate; }
            set
            {
                if (value.Equals(maxWeightRate)) return;
                maxWeightRate = value;
                NotifyOfPropertyChange(() => MaxWeightRate);
            }
        }

        public double MinValueRate
        {
            get { return minValueRate; }
            set
            {
                if (value.Equals(minValueRate)) return;
                minValueRate = value;
                NotifyOfPropertyChange(() => MinValueRate);
            }
        }

        public double MaxValueRate
        {
            get { return maxValueRate; }
            set
            {
                if (value.Equals(maxValueRate)) return;
                maxValueRate = value;
                NotifyOfPropertyChange(() => MaxValueRate);
            }
        }

        public string SelectedPickerName
        {
            get
            {
                return selectedPickerName;
            }
            set
            {
                if (value == selectedPickerName) return;
                selectedPickerName = value;
                NotifyOfPropertyChange(() => SelectedPickerName);
            }
        }

        public List<AveragePickingRate> Rates
        {
            get
            {
                return selectedPickerRates;
            }
            set
            {
                if (Equals(value, selectedPickerRates)) return;
                selectedPickerRates = value;
                NotifyOfPropertyChange(() => Rates);
            }
        }

        public string TargetWeightPerHour
        {
            get
            {
                return targetWeightPerHour;
            }
            set
            {
                if (value == targetWeightPerHour) return;
                targetWeightPerHour = value;
                NotifyOfPropertyChange(() => TargetWeightPerHour);
            }
        }

        public string TargetWeight
        {
            get
            {
                return targetWeight;
            }
            set
            {
                if (value == targetWeight) return;
                targetWeight = value;
                NotifyOfPropertyChange(() => TargetWeight);
            }
        }

        public string TargetValue
        {
            get
            {
                return targetValue;
            }
            set
            {
                if (value == targetValue) return;
                targetValue = value;
                NotifyOfPropertyChange(() => TargetValue);
            }
        }

        public bool HasTargetWeightPerHour
        {
            get
            {
                return hasTargetWeightPerHour;
            }
            set
            {
                if (value.Equals(hasTargetWeightPerHour)) return;
                hasTargetWeightPerHour = value;
                NotifyOfPropertyChange(() => HasTargetWeightPerHour);
            }
        }

        public bool HasTargetWeight
        {
            get
            {
                return hasTargetWeight;
            }
            set
            {
                if (value.Equals(hasTargetWeight)) return;
                hasTargetWeight = value;
                NotifyOfPropertyChange(() => HasTargetWeight);
            }
        }

        /// <summary>
        /// Only the date part is kept, so picking a different time on the same day raises no
        /// notification. CanGenerate is also notified because it depends on this value.
        /// </summary>
        public DateTime FromDate
        {
            get { return fromDate; }
            set
            {
                if (fromDate != value.Date)
                {
                    fromDate = value.Date;
                    this.NotifyOfPropertyChange("FromDate");
                    this.NotifyOfPropertyChange("CanGenerate");
                }
            }
        }

        public DateTime ToDate
        {
            get { return toDate; }
            set
            {
                if (toDate != value.Date)
                {
                    toDate = value.Date;
                    this.NotifyOfPropertyChange("ToDate");
                    this.NotifyOfPropertyChange("CanGenerate");
                }
            }
        }

        /// <summary>
        /// Accepts equal dates as a one-day range and rejects a start after the end, for example
        /// 5th to 3rd.
        /// </summary>
        public bool CanGenerate
        {
            get
            {
                return fromDate != DateTime.MinValue && toDate != DateTime.MinValue && fromDate.Date <= toDate.Date;
            }
        }

        /// <summary>
        /// The house list is empty both when no houses were loaded and when none are selected.
        /// Otherwise only the selected houses' data objects are passed.
        /// </summary>
        public void Generate()
        {
            if (GetPickingRates != null)
            {
                GetPickingRates(
                    fromDate.Date,
                    toDate.Date,
                    settings.Show8Weeks,
                    houses != null && houses.Count > 0 ? houses.Where(h => h.IsSelected).Select(h => h.House).ToList() : new List<Houses.Data.HouseData>());
            }
        }

        /// <summary>
        /// Exits silently with no data. Otherwise it asks for a path first and builds the rows
        /// whether or not the dialog was confirmed.
        /// </summary>
        public void Export()
        {
            if (rates == null || rates.Count == 0) return;

            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                OverwritePrompt = true,
                AddExtension = true,
                CheckFileExists = false,
                CheckPathExists = true,
                Filter = "csv files (*.csv)|*.csv",
            };

            var result = dlg.ShowDialog();

            var data = new List<dynamic>();
            // Iterating the view rather than rates keeps the rows in the view's current order and
            // filter. Any item that is not a PickingRate is skipped.
            foreach (var item in Source)
            {
                var row = item as PickingRate;
                if (row == null) continue;

                // Columns are added per row only when the matching setting is on. Settings are the
                // same for every row, so all rows end up with the same column set.
                dynamic d = new System.Dynamic.ExpandoObject();
                data.Add(d);

                if (settings.ShowTeam) d.Team = row.Team;
                d.Picker = row.Picker;
                // Time holds minutes, so 90 is written as "1.50" hours. The "0.00" formatting uses
                // the current culture.
                if (settings.ShowTime) d.Hours = TimeSpan.FromMinutes(row.Time).TotalHours.ToString("0.00");
                if (settings.ShowArea) d.Meters = row.Area;
                d.Weight = row.Weight;
                if (settings.ShowValue) d.Value = row.Value;
                d.WeightPerHour = row.WeightPerHour.ToString("0.00");
                if (settings.ShowArea) d.WeightPerMeter = row.WeightPerMeter.ToString("0.00");
                if (settings.ShowValue) d.ValuePerHour = row.ValuePerHour.ToString("0.00");
                if (settings.ShowValuePerArea) d.ValuePerMeter = row.ValuePerMeter.ToString("0.00");
            }

            if (result.GetValueOrDefault(false))
            {
                try
                {
                    using (System.IO.StreamWriter file = new System.IO.StreamWriter(dlg.FileName, false))
                    {
                        // The CSV uses the current UI culture. Any failure while opening or
                        // writing the file is reported in a message box instead of being thrown.
                        using (var writer = new CsvHelper.CsvWriter(file, System.Globalization.CultureInfo.CurrentUICulture, false))
                        {
                            writer.WriteRecords(data);
                        }
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("There was a problem saving the file. If the file exists and is open in another application close this application and try again.", "Problem saving", MessageBoxButton.OK);
                }
            }

            var printText = PickingRatePrinter.Build(Source, fromDate, toDate, settings);
        }

        /// <summary>
        /// True only once a non-empty result set has been received. Show(data) raises its
        /// notification.
        /// </summary>
        public bool CanPrint
        {
            get { return rates != null && rates.Count > 0; }
            set { }
        }

        /// <summary>
        /// Builds the printable text from the current view, date range and settings, then opens it
        /// in a portrait preview.
        /// </summary>
        public void Print()
        {
            var printText = PickingRatePrinter.Build(Source, fromDate, toDate, settings);
            var preview = new Printing.PrintPreview();
            preview.Show(printText, System.Printing.PageOrientation.Portrait, true);
        }

        public bool ShowingList
        {
            get { return showingList; }
            set
            {
                if (value.Equals(showingList)) return;
                showingList = value;
                NotifyOfPropertyChange(() => ShowingList);
            }
        }

        public bool ShowingChart
        {
            get { return showingChart; }
            set
            {
                if (value.Equals(showingChart)) return;
                showingChart = value;
                NotifyOfPropertyChange(() => ShowingChart);
            }
        }

        /// <summary>
        /// Import is always enabled and simply navigates to the attendance time-import route.
        /// </summary>
        public bool CanImport
        {
            get { return true; }
            set { }
        }

        public void Import()
        {
            Navigator.Go("Attendance/ImportTime/Show");
        }

        public PickingRateSettings Settings
        {
            get { return settings; }
        }

        public bool CanShowSettings
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Level "1" and level "2" open the settings only after the matching authentication
        /// succeeds. Any other level opens them directly.
        /// </summary>
        public void ShowSettings()
        {
            if ("1" == passwordLevel)
            {
                var showPass = new Shell.Views.AuthenticateViewModel();
                showPass.ShowLevel1(valid =>
                {
                    if (!valid) return;
                    ShowingSettings = true;
                    // ShowingSettings is a plain auto-property that raises no notification itself,
                    // so each path raises one explicitly or the view would not react.
                    NotifyOfPropertyChange("ShowingSettings");
                }, false);
            }
            else if ("2" == passwordLevel)
            {
                var showPass = new Shell.Views.AuthenticateViewModel();
                showPass.ShowLevel2(valid =>
                {
                    if (!valid) return;
                    ShowingSettings = true;
                    NotifyOfPropertyChange("ShowingSettings");
                });
            }
            else
            {
                ShowingSettings = true;
                NotifyOfPropertyChange("ShowingSettings");
            }
        }

        public bool ShowingSettings { get; set; }

        /// <summary>
        /// Read from the farm configuration on each access. SelectedPicker uses it and Currency to
        /// build the target text.
        /// </summary>
        public ValreTra.FarmManager.Shell.Data.WeightUnit WeightUnit
        {
            get { return FarmConfiguration.WeightUnit; }
        }

        public string Currency
        {
            get { return Locale.Current.GetCurrencySymbol(FarmConfiguration.Currency); }
        }
    }
}
