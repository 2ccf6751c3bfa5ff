/*
 * Backs a screen that shows a house flush's yield target and a grid of per-picker yields, and lets
 * the user set the target, change the supervisor, print, or edit picker areas. The code needs a
 * set order of calls. SetHiddenColumns must come before SetCategories, because visibility is
 * applied only while columns are built. SetCategories must come before Display, because its names
 * key each row's category values. SetPickers must come before Display for the supervisor to be
 * matched. Display turns each picker's yields into dynamic rows whose property names match the
 * column binding paths. Update, ChooseColumns and UpdateArea send changes through the request
 * dispatcher or the navigator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shell;
using Caliburn.Micro;
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Json;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Printing;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.UI;
using Telerik.Windows.Controls;

namespace ValreTra.FarmManager.Houses.Views
{
    public class FlushYieldTargetViewModel : ViewModelBase, IFlushYieldTargetView
    {
        /// <summary>
        /// Category names from SetCategories. Display reads them to add one date key and one flush
        /// key per category to every row, so they must be set before Display runs.
        /// </summary>
        private List<string> categories;
        /// <summary>
        /// The record last passed to Display. Title, Update and UpdateArea read house, flush and
        /// cycle identifiers from it, and do nothing or show no name while it is null.
        /// </summary>
        private FlushYieldInformation info;
        private bool canSetTarget;
        private decimal fillWeight;
        private string houseName;
        private int flush;
        private int dayOfFlush;
        private DateTime date;
        private decimal fillArea;
        /// <summary>
        /// Kept in step with targetYieldPerMetre by each setter, which writes the other field
        /// directly so the two setters never call each other.
        /// </summary>
        private decimal targetYield;
        private decimal targetYieldPerMetre;

        private readonly IRequestDispatcher dispatcher;

        public FlushYieldTargetViewModel(IRequestDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
            SelectedWeightUnit = FarmConfiguration.WeightUnit;
            // The field initializer has already created pickerInfo before this body runs, so the
            // view wraps a live collection that Display later refills in place.
            viewSource = new CollectionViewSource()
                            {
                                Source = pickerInfo
                            };
        }

        public override void Show()
        {
            base.Show();
            shell.ShowInContentPanel(this, true);
        }

        public override string Title
        {
            get
            {
                // Shows just the prefix with a trailing space until Display has supplied an info
                // record.
                return String.Format("Flush Target {0}", info != null ? info.HouseName : String.Empty);
            }
        }


        /// <summary>
        /// Holds one ExpandoObject per picker. The grid and the print code read these rows through
        /// viewSource's view, not directly.
        /// </summary>
        private readonly ObservableCollection<object> pickerInfo = new ObservableCollection<object>();
        private List<PickerData> pickers;
        private PickerData supervisor;
        private decimal targetValuePerMetre;
        private WeightUnit selectedWeightUnit;

        /// <summary>
        /// Rebuilds the whole column list in a fixed order: Picker, area, the fixed date columns,
        /// the date category columns, the fixed flush columns, then the flush category columns.
        /// Every binding path here must equal a key that Display writes on the row objects, or that
        /// column stays empty.
        /// </summary>
        public void SetCategories(List<string> categories)
        {
            this.categories = categories;
            List<GridViewDataColumn> cols = new List<GridViewDataColumn>();

            List<GridViewDataColumn> dateCategoryColumns;
            List<GridViewDataColumn> flushCategoryColumns;
            // Builds the per-category columns first, but they are appended only after the fixed
            // columns of their group, so categories always sit at the end of the date and flush
            // groups.
            BuildColumns(categories, out dateCategoryColumns, out flushCategoryColumns);

            GridViewDataColumn pickerCol = new GridViewDataColumn();
            pickerCol.Header = "Picker";
            pickerCol.DataMemberBinding = new Binding("Picker");
            pickerCol.IsFilterable = false;
            cols.Add(pickerCol);

            GridViewDataColumn areaCol = new GridViewDataColumn();
            areaCol.Header = "m²";
            areaCol.DataMemberBinding = new Binding("Area") {StringFormat = "{0:N1}"};
            areaCol.IsFilterable = false;
            cols.Add(areaCol);

            GridViewDataColumn dateYieldPerMetreLbCol = new GridViewDataColumn();
            // The header and the binding both give the whole yield for the date in lb, whatever
            // the variable name says. The next five columns follow the same pattern for kg, per m²
            // and per tonne.
            dateYieldPerMetreLbCol.Header = DateYieldLb;
            dateYieldPerMetreLbCol.DataMemberBinding = new Binding("DateYieldLb") { StringFormat = "{0:N1}" };
            dateYieldPerMetreLbCol.ColumnGroupName = dateColumnGroup;
            dateYieldPerMetreLbCol.IsFilterable = false;
            cols.Add(dateYieldPerMetreLbCol);

            GridViewDataColumn dateYieldPerMetreKgCol = new GridViewDataColumn();
            dateYieldPerMetreKgCol.Header = DateYieldKg;
            dateYieldPerMetreKgCol.DataMemberBinding = new Binding("DateYieldKg") { StringFormat = "{0:N1}" };
            dateYieldPerMetreKgCol.ColumnGroupName = dateColumnGroup;
            dateYieldPerMetreKgCol.IsFilterable = false;
            cols.Add(dateYieldPerMetreKgCol);

            GridViewDataColumn dateYieldLbCol = new GridViewDataColumn();
            dateYieldLbCol.Header = DateYieldPerMetreLb;
            dateYieldLbCol.DataMemberBinding = new Binding("DateYieldPerMeterLb") { StringFormat = "{0:N1}" };
            dateYieldLbCol.ColumnGroupName = dateColumnGroup;
            dateYieldLbCol.IsFilterable = false;
            cols.Add(dateYieldLbCol);

            GridViewDataColumn dateYieldKgCol = new GridViewDataColumn();
            dateYieldKgCol.Header = DateYieldPerMetreKg;
            dateYieldKgCol.DataMemberBinding = new Binding("DateYieldPerMeterKg") { StringFormat = "{0:N1}" };
            dateYieldKgCol.ColumnGroupName = dateColumnGroup;
            dateYieldKgCol.IsFilterable = false;
            cols.Add(dateYieldKgCol);

            GridViewDataColumn flushYieldLbCol = new GridViewDataColumn();
            flushYieldLbCol.Header = DateYieldPerTonneLb;
            flushYieldLbCol.DataMemberBinding = new Binding("DateYieldPerTonneLb") { StringFormat = "{0:N1}" };
            flushYieldLbCol.ColumnGroupName = dateColumnGroup;
            flushYieldLbCol.IsFilterable = false;
            cols.Add(flushYieldLbCol);

            GridViewDataColumn flushYieldKgCol = new GridViewDataColumn();
            flushYieldKgCol.Header = DateYieldPerTonneKg;
            flushYieldKgCol.DataMemberBinding = new Binding("DateYieldPerTonneKg") { StringFormat = "{0:N1}" };
            flushYieldKgCol.ColumnGroupName = dateColumnGroup;
            flushYieldKgCol.IsFilterable = false;
            cols.Add(flushYieldKgCol);

            GridViewDataColumn dateValueCol = new GridViewDataColumn();
            dateValueCol.Header = DateValue;
            // The currency text goes into StringFormat as a literal prefix ahead of a two-decimal
            // number. The yield columns use one decimal.
            dateValueCol.DataMemberBinding = new Binding("DateValuePerMeter") { StringFormat = Currency.ToCurrencyString() + "{0:N2}" };
            dateValueCol.ColumnGroupName = dateColumnGroup;
            dateValueCol.IsFilterable = false;
            cols.Add(dateValueCol);

            // Date category columns go after the fixed date columns and before the flush group,
            // which keeps each group's columns next to each other.
            dateCategoryColumns.ForEach(cols.Add);

            GridViewDataColumn flushYieldMetreLb = new GridViewDataColumn();
            flushYieldMetreLb.Header = FlushYieldLb;
            flushYieldMetreLb.DataMemberBinding = new Binding("FlushYieldLb") { StringFormat = "{0:N1}" };
            flushYieldMetreLb.ColumnGroupName = flushColumnGroup;
            flushYieldMetreLb.IsFilterable = false;
            cols.Add(flushYieldMetreLb);

            GridViewDataColumn flushYieldMetreKg = new GridViewDataColumn();
            flushYieldMetreKg.Header = FlushYieldKg;
            flushYieldMetreKg.DataMemberBinding = new Binding("FlushYieldKg") { StringFormat = "{0:N1}" };
            flushYieldMetreKg.ColumnGroupName = flushColumnGroup;
            flushYieldMetreKg.IsFilterable = false;
            cols.Add(flushYieldMetreKg);

            GridViewDataColumn flushYieldLb = new GridViewDataColumn();
            flushYieldLb.Header = FlushYieldPerMetreLb;
            flushYieldLb.DataMemberBinding = new Binding("FlushYieldPerMeterLb") { StringFormat = "{0:N1}" };
            flushYieldLb.ColumnGroupName = flushColumnGroup;
            flushYieldLb.IsFilterable = false;
            cols.Add(flushYieldLb);

            GridViewDataColumn flushYieldKg = new GridViewDataColumn();
            flushYieldKg.Header = FlushYieldPerMetreKg;
            flushYieldKg.DataMemberBinding = new Binding("FlushYieldPerMeterKg") { StringFormat = "{0:N1}" };
            flushYieldKg.ColumnGroupName = flushColumnGroup;
            flushYieldKg.IsFilterable = false;
            cols.Add(flushYieldKg);

            GridViewDataColumn flushYieldTonneLb = new GridViewDataColumn();
            flushYieldTonneLb.Header = FlushYieldPerTonneLb;
            flushYieldTonneLb.DataMemberBinding = new Binding("FlushYieldPerTonneLb") { StringFormat = "{0:N1}" };
            flushYieldTonneLb.ColumnGroupName = flushColumnGroup;
            flushYieldTonneLb.IsFilterable = false;
            cols.Add(flushYieldTonneLb);

            GridViewDataColumn flushYieldTonneKg = new GridViewDataColumn();
            flushYieldTonneKg.Header = FlushYieldPerTonneKg;
            flushYieldTonneKg.DataMemberBinding = new Binding("FlushYieldPerTonneKg") { StringFormat = "{0:N1}" };
            flushYieldTonneKg.ColumnGroupName = flushColumnGroup;
            flushYieldTonneKg.IsFilterable = false;
            cols.Add(flushYieldTonneKg);

            GridViewDataColumn flushYieldValue = new GridViewDataColumn();
            flushYieldValue.Header = FlushValue;
            flushYieldValue.DataMemberBinding = new Binding("FlushValuePerMeter") { StringFormat = Currency.ToCurrencyString() + "{0:N2}" };
            flushYieldValue.ColumnGroupName = flushColumnGroup;
            flushYieldValue.IsFilterable = false;
            cols.Add(flushYieldValue);

            flushCategoryColumns.ForEach(cols.Add);

            // Visibility comes from hiddenColumns only at this point. A list set after
            // SetCategories has no effect until the columns are rebuilt.
            cols.ForEach(SetVisibility);

            // A freshly built list is never reference-equal to the old one, so assigning it always
            // raises the Columns change.
            Columns = cols;
        }

        /// <summary>
        /// Matches on the binding path, the same key ChooseColumns saves for hidden columns. With
        /// no hidden list, every column is shown.
        /// </summary>
        private void SetVisibility(GridViewDataColumn col)
        {
            col.IsVisible = hiddenColumns == null || !hiddenColumns.Contains(col.DataMemberBinding.Path.Path);
        }

        /// <summary>
        /// For each category name, makes a date column bound to the bare name and a flush column
        /// bound to "Flush" plus the name. For example, a category named X gives paths X and
        /// FlushX, and both columns get the header "% X". The two are told apart only by their
        /// column group.
        /// </summary>
        private void BuildColumns(List<string> list, out List<GridViewDataColumn> dateCategoryColumns, out List<GridViewDataColumn> flushCategoryColumns)
        {
            dateCategoryColumns = new List<GridViewDataColumn>();
            flushCategoryColumns = new List<GridViewDataColumn>();

            foreach(var name in list)
            {
                GridViewDataColumn dateCol = new GridViewDataColumn();
                dateCol.Header = "% " + name;
                dateCol.IsVisible = true;
                dateCol.DataMemberBinding = new Binding(name) { StringFormat = "{0:N1}" };
                dateCol.ColumnGroupName = dateColumnGroup;
                dateCol.IsFilterable = false;
                dateCategoryColumns.Add(dateCol);

                GridViewDataColumn flushCol = new GridViewDataColumn();
                flushCol.Header = "% " + name;
                flushCol.IsVisible = true;
                flushCol.DataMemberBinding = new Binding(flushColumnGroup + name) { StringFormat = "{0:N1}" };
                flushCol.ColumnGroupName = flushColumnGroup;
                flushCol.IsFilterable = false;
                flushCategoryColumns.Add(flushCol);
            }
        }

        /// <summary>
        /// Copies the record's scalar values into the bound properties, then rebuilds the picker
        /// rows. FillArea and FillWeight are set before TargetYield so that TargetYield's setter
        /// can derive the per-m² target. In the reverse order, the per-m² value would stay 0.
        /// </summary>
        public void Display(FlushYieldInformation flushYieldInformation)
        {
            info = flushYieldInformation;
            FillArea = info.FillArea;
            FillWeight = info.FillWeight;
            HouseName = info.HouseName;
            Flush = info.Flush;
            DayOfFlush = info.DayOfFlush;
            Date = info.Date;
            TargetYield = info.TargetYield;

            // Defers view refreshes so that the Clear and each Add lead to one refresh when the
            // block ends, rather than one per change.
            using(viewSource.DeferRefresh())
            {
                pickerInfo.Clear();
                // With no picker yields the grid is just emptied.
                if(info.PickerYield != null)
                {
                    info.PickerYield.ForEach(p =>
                    {
                        dynamic expando = new ExpandoObject();
                        // The row label is the picker's sticker and name joined by a space.
                        expando.Picker = String.Format("{0} {1}", p.PickerSticker, p.PickerName);
                        expando.PickerGuid = p.PickerGuid;
                        expando.Area = p.Area;
                        // Each yield is stored twice, as kg and as lb, so the grid can show both
                        // unit columns from the same row without converting again.
                        expando.DateYieldPerMeterKg = p.DateYieldPerMeter.ToKg();
                        expando.DateYieldPerMeterLb = p.DateYieldPerMeter.ToLb();
                        expando.DateYieldPerTonneKg = p.DateYieldPerTonne.ToKg();
                        expando.DateYieldPerTonneLb = p.DateYieldPerTonne.ToLb();
                        expando.DateYieldKg = p.DateYield.ToKg();
                        expando.DateYieldLb = p.DateYield.ToLb();
                        expando.DateValuePerMeter = p.DateValuePerMeter;
                        expando.FlushYieldPerMeterKg = p.FlushYieldPerMeter.ToKg();
                        expando.FlushYieldPerMeterLb = p.FlushYieldPerMeter.ToLb();
                        expando.FlushYieldPerTonneKg = p.FlushYieldPerTonne.ToKg();
                        expando.FlushYieldPerTonneLb = p.FlushYieldPerTonne.ToLb();
                        expando.FlushYieldKg = p.FlushYield.ToKg();
                        expando.FlushYieldLb = p.FlushYield.ToLb();
                        expando.FlushValuePerMeter = p.FlushValuePerMeter;
                        // Casting to the dictionary interface lets keys be added from runtime
                        // strings, which the category columns need because their binding paths are
                        // the category names.
                        IDictionary<string, object> d = expando;
                        foreach(string category in categories)
                        {
                            d[category] = p.GetDateCategory(category);
                            // The flush key uses the same "Flush" prefix that BuildColumns put on
                            // the flush category binding paths.
                            d[flushColumnGroup + category] = p.GetFlushCategory(category);
                        }
                        pickerInfo.Add(expando);
                    });
                }
            }

            // Looks up the supervisor by Guid within Pickers, so Supervisor ends up as an entry of
            // that list and not the object on the record. With no match it becomes null. With no
            // record supervisor, or no pickers, the previous Supervisor is kept.
            if(flushYieldInformation.Supervisor != null && Pickers != null && Pickers.Count > 0)
                Supervisor = Pickers.FirstOrDefault(p => p.Guid == flushYieldInformation.Supervisor.Guid);

            TargetValuePerMetre = flushYieldInformation.TargetValuePerMeter;

            // The view replaces its contents in place, so the raised name makes bindings read
            // PickerInfo again.
            NotifyOfPropertyChange("PickerInfo");
            NotifyOfPropertyChange("DateYield");
            NotifyOfPropertyChange("DateValue");
            NotifyOfPropertyChange("DatePercentCategory");
        }

        /// <summary>
        /// Serves both as the flush column group name and as the key prefix for flush category
        /// values on each row.
        /// </summary>
        private const string flushColumnGroup = "Flush";
        private const string dateColumnGroup = "Date";
        private readonly CollectionViewSource viewSource;
        /// <summary>
        /// Binding paths of columns to hide. Null means show everything.
        /// </summary>
        private List<string> hiddenColumns;

        public void SetHiddenColumns(List<string> list)
        {
            hiddenColumns = list;
        }

        public void SetPickers(List<PickerData> pickers)
        {
            Pickers = pickers;
        }

        public bool CanSetTarget
        {
            get
            {
                // A target can only be entered once both fill weight and fill area are positive.
                // These are the same conditions the two target setters need before converting
                // between total and per-m² values.
                return FillWeight > 0m && FillArea > 0m;
            }
        }

        public bool CanNotSetTarget
        {
            get
            {
                return !CanSetTarget;
            }
        }

        public decimal FillWeight
        {
            get { return fillWeight; }
            set
            {
                // An unchanged value raises nothing. A change also raises CanSetTarget and
                // CanNotSetTarget, which depend on this value.
                if(value == fillWeight)
                    return;
                fillWeight = value;
                NotifyOfPropertyChange(() => FillWeight);
                NotifyOfPropertyChange(()=>CanSetTarget);
                NotifyOfPropertyChange(() => CanNotSetTarget);
            }
        }

        public string HouseName
        {
            get { return houseName; }
            set
            {
                if(value == houseName)
                    return;
                houseName = value;
                NotifyOfPropertyChange(() => HouseName);
            }
        }

        public int Flush
        {
            get { return flush; }
            set
            {
                if(value == flush)
                    return;
                flush = value;
                NotifyOfPropertyChange(() => Flush);
            }
        }

        public int DayOfFlush
        {
            get { return dayOfFlush; }
            set
            {
                if(value == dayOfFlush)
                    return;
                dayOfFlush = value;
                NotifyOfPropertyChange(() => DayOfFlush);
            }
        }

        public DateTime Date
        {
            get { return date; }
            set
            {
                if(value.Equals(date))
                    return;
                date = value;
                NotifyOfPropertyChange(() => Date);
            }
        }

        public decimal FillArea
        {
            get { return fillArea; }
            set
            {
                if(value == fillArea)
                    return;
                fillArea = value;
                NotifyOfPropertyChange(() => FillArea);
                NotifyOfPropertyChange(() => CanSetTarget);
                NotifyOfPropertyChange(() => CanNotSetTarget);
            }
        }

        public decimal TargetYield
        {
            get { return targetYield; }
            set
            {
                // Converts the target to a per-m² figure as TargetYield × FillWeight / FillArea.
                // For example, a target of 30 with fill weight 100 and area 150 gives 30 × 100 /
                // 150 = 20. The field is zeroed first and stays 0 unless all three values are
                // positive.
                if(value == targetYield)
                    return;
                targetYield = value;
                NotifyOfPropertyChange(() => TargetYield);
                targetYieldPerMetre = 0m;
                if(FillWeight > 0m && FillArea > 0m && TargetYield > 0m)
                {
                    // Multiplying before dividing keeps decimal precision. FillArea is known to be
                    // positive here, so the division cannot fail.
                    decimal numberValue = (TargetYield * FillWeight ) / FillArea;
                    targetYieldPerMetre = numberValue;
                    NotifyOfPropertyChange("TargetYieldPerMetre");
                }
            }
        }

        public decimal TargetYieldPerMetre
        {
            get { return targetYieldPerMetre; }
            set
            {
                // Does the inverse of TargetYield's conversion: TargetYieldPerMetre × FillArea /
                // FillWeight. Using the earlier numbers, 20 × 150 / 100 gives back 30. TargetYield
                // is written through its field, so the conversion cannot bounce back into this
                // setter.
                if(value == targetYieldPerMetre)
                    return;
                targetYieldPerMetre = value;
                NotifyOfPropertyChange(() => TargetYieldPerMetre);
                targetYield = 0m;
                if(FillWeight > 0m && FillArea > 0m && TargetYieldPerMetre > 0m)
                {
                    decimal numberValue = (targetYieldPerMetre * FillArea / FillWeight);
                    targetYield = numberValue;
                    NotifyOfPropertyChange("TargetYield");
                }
            }
        }

        public decimal TargetValuePerMetre
        {
            get { return targetValuePerMetre; }
            set
            {
                if(value == targetValuePerMetre)
                    return;
                targetValuePerMetre = value;
                NotifyOfPropertyChange(() => TargetValuePerMetre);
            }
        }

        public ICollectionView PickerInfo
        {
            get
            {
                // Always the view over pickerInfo, so sorting applied in the grid also sets the
                // row order that Print walks.
                return viewSource.View;
            }
            set {}
        }

        public PickerData Supervisor
        {
            get { return supervisor; }
            set
            {
                // The static Equals handles null on either side. ClearSupervisor therefore raises
                // a change only when a supervisor was set.
                if(Equals(value, supervisor))
                    return;
                supervisor = value;
                NotifyOfPropertyChange(() => Supervisor);
            }
        }

        public List<PickerData> Pickers
        {
            get { return pickers; }
            set
            {
                if(Equals(value, pickers))
                    return;
                pickers = value;
                NotifyOfPropertyChange(() => Pickers);
            }
        }

        /// <summary>
        /// Opens the column chooser over the current columns. The callback collects the binding
        /// path of every column left invisible, stores the list as JSON under the setting key, and
        /// sends it without waiting for or checking the result.
        /// </summary>
        public void ChooseColumns()
        {
            ColumnChooserViewModel vm = new ColumnChooserViewModel(columns, c =>
            {
                List<string> columnsHidden = new List<string>();

                columns.ForEach(col =>
                {
                    if(!col.IsVisible)
                    {
                        columnsHidden.Add(col.DataMemberBinding.Path.Path);
                    }
                });

                UpdateSettingRequest request = new UpdateSettingRequest("FlushYieldTarget.HiddenColumns",
                    JsonSerialization.Serialize(columnsHidden));
                dispatcher.Execute(request, (req, res, ex) => { });
            });
        }

        public void ClearSupervisor()
        {
            Supervisor = null;
        }

        /// <summary>
        /// Prints every row in the view's current order, using the same column list as the grid.
        /// </summary>
        public void Print()
        {
            List<object> pickers = new List<object>();
            foreach(var picker in PickerInfo)
            {
                pickers.Add(picker);
            }

            FlowDocument doc = BuildDocument(pickers, Columns);

            PrintPreview printPreview = new PrintPreview();
            printPreview.Show(doc, System.Printing.PageOrientation.Landscape, true);
        }

        /// <summary>
        /// Prints only rows whose area is above zero. The area is read through dynamic dispatch
        /// because the rows are ExpandoObjects.
        /// </summary>
        public void PrintWithArea()
        {
            List<object> pickers = new List<object>();
            foreach(dynamic picker in PickerInfo)
            {
                if(picker.Area > 0)
                    pickers.Add(picker);
            }

            FlowDocument doc = BuildDocument(pickers, Columns);

            PrintPreview printPreview = new PrintPreview();
            printPreview.Show(doc, System.Printing.PageOrientation.Landscape, true);
        }

        /// <summary>
        /// Saves the current target yield, supervisor and value per m² against the cycle, house and
        /// flush of the displayed record. A failure is shown in a message box captioned with the
        /// title, and success is silent.
        /// </summary>
        public void Update()
        {
            var target = info;
            if(target == null)
                return;

            UpdateHouseCycleFlushRequest request = new UpdateHouseCycleFlushRequest(info.CycleGuid, target.HouseGuid,
                                                                                    target.Flush, TargetYield,
                                                                                    Supervisor, TargetValuePerMetre);
            dispatcher.Execute(request, (req, res, ex) =>
            {
                if(ex != null)
                    MessageBox.Show(ex.Message, Title);
            });
        }

        /// <summary>
        /// Needs both rows and a displayed record. It passes each picker's Guid, label and current
        /// area to the area editor.
        /// </summary>
        public void UpdateArea()
        {
            if(pickerInfo.Count == 0 || info == null)
                return;

            UpdateCycleFlushAreaViewModel vm = new UpdateCycleFlushAreaViewModel();

            var values = pickerInfo.Select(p => new PickerFlushArea(((dynamic)p).PickerGuid, ((dynamic)p).Picker, ((dynamic)p).Area, 0)).ToList();

            var target = info;
            if(target == null)
                return;

            // When the editor completes, this screen closes and the navigator reopens the start
            // route with the same date, house, flush and cycle, which reloads the data with the
            // new areas.
            vm.Show(Flush, target.CycleGuid, target.HouseGuid, () =>
            {
                Close();
                Navigator.Go("Houses/FlushYieldTarget/Start?date={0}&house={1}&flush={2}&cycle={3}",
                                date, target.HouseGuid, target.Flush, target.CycleGuid);
            }, values);
        }

        public string Currency
        {
            get { return FarmConfiguration.Currency; }
        }

        public WeightUnit WeightUnit
        {
            get { return FarmConfiguration.WeightUnit; }
        }

        /// <summary>
        /// The header is the unit's text with the suffix, lowercased, so a unit whose text is Lb
        /// gives lb/m². The date and flush headers are identical and differ only by their column
        /// group.
        /// </summary>
        public string DateYieldPerMetreLb
        {
            get
            {
                return (WeightUnit.Lb + "/m²").ToLower();
            }
        }

        public string DateYieldPerMetreKg
        {
            get
            {
                return (WeightUnit.Kg + "/m²").ToLower();
            }
        }

        public string DateYieldPerTonneLb
        {
            get
            {
                return (WeightUnit.Lb + "/t").ToLower();
            }
        }

        public string DateYieldPerTonneKg
        {
            get
            {
                return (WeightUnit.Kg + "/t").ToLower();
            }
        }

        public string DateYieldLb
        {
            get
            {
                return (WeightUnit.Lb).ToString().ToLower();
            }
        }

        public string DateYieldKg
        {
            get
            {
                return (WeightUnit.Kg).ToString().ToLower();
            }
        }

        /// <summary>
        /// The currency text is followed by /m², with its case left unchanged.
        /// </summary>
        public string DateValue
        {
            get
            {
                return Currency.ToCurrencyString() + "/m²";
            }
        }

        public string FlushYieldPerMetreLb
        {
            get
            {
                return (WeightUnit.Lb + "/m²").ToLower();
            }
        }

        public string FlushYieldPerMetreKg
        {
            get
            {
                return (WeightUnit.Kg + "/m²").ToLower();
            }
        }

        public string FlushYieldPerTonneLb
        {
            get
            {
                return (WeightUnit.Lb + "/t").ToLower();
            }
        }

        public string FlushYieldPerTonneKg
        {
            get
            {
                return (WeightUnit.Kg + "/t").ToLower();
            }
        }

        public string FlushYieldLb
        {
            get
            {
                return (WeightUnit.Lb).ToString().ToLower();
            }
        }

        public string FlushYieldKg
        {
            get
            {
                return (WeightUnit.Kg).ToString().ToLower();
            }
        }

        public string FlushValue
        {
            get
            {
                return Currency.ToCurrencyString() + "/m²";
            }
        }

        /// <summary>
        /// Builds a 20-point document with the house and target header above the picker table.
        /// </summary>
        private FlowDocument BuildDocument(List<object> pickers, List<GridViewDataColumn> cols)
        {
            FlowDocument doc = new FlowDocument();
            doc.FontSize = 20;

            BuildHeader(doc);

            BuildDetail(pickers, doc, cols);

            return doc;
        }

        /// <summary>
        /// The table has two spare leading columns plus one per visible grid column. The first
        /// heading cell spans three, so the first visible column takes both spares and its own.
        /// totalColumns starts at 2 and adds ungrouped columns. With Picker and the area column
        /// visible, that gives 4, the width of the blank cell that sits over them ahead of the
        /// group headings.
        /// </summary>
        private void BuildDetail(List<object> pickers, FlowDocument doc, List<GridViewDataColumn> columns)
        {
            // This is a lazy query, so it is evaluated again on each of its three uses. That is
            // consistent only while the columns' visibility does not change during printing.
            IEnumerable<GridViewDataColumn> visibleColumns = columns.Where(c => c.IsVisible);

            Table detailsTable = new Table();
            doc.Blocks.Add(detailsTable);

            int flushColumns = 0;
            int dateColumns = 0;
            int totalColumns = 2;

            detailsTable.Columns.Add(new TableColumn());
            detailsTable.Columns.Add(new TableColumn());

            foreach(GridViewDataColumn col in visibleColumns)
            {
                detailsTable.Columns.Add(new TableColumn());

                if(String.IsNullOrWhiteSpace(col.ColumnGroupName))
                    totalColumns++;

                if(String.Equals(col.ColumnGroupName, dateColumnGroup))
                    dateColumns++;

                if (String.Equals(col.ColumnGroupName, flushColumnGroup))
                    flushColumns++;
            }

            TableRowGroup rowGroup = new TableRowGroup();
            detailsTable.RowGroups.Add(rowGroup);

            TableRow header = new TableRow();
            rowGroup.Rows.Add(header);

            header.Cells.Add(new TableCell { ColumnSpan = totalColumns});

            // The date group heading spans exactly the visible date columns, including the
            // category ones, and shows the displayed date.
            if(dateColumns > 0)
                header.Cells.Add(new TableCell(new Paragraph(new Run(Date.ToShortDateString())) { TextAlignment = TextAlignment.Center }) { ColumnSpan = dateColumns, BorderThickness = new Thickness(0, 0, 0, 1), BorderBrush = Brushes.SlateGray });

            // The flush group heading spans the visible flush columns in the same way.
            if(flushColumns > 0)
                header.Cells.Add(new TableCell(new Paragraph(new Run("Flush to date")){TextAlignment = TextAlignment.Center}) { ColumnSpan = flushColumns, BorderThickness = new Thickness(0, 0, 0, 1), BorderBrush = Brushes.SlateGray });


            TableRow row = new TableRow();
            row.FontWeight = FontWeights.Bold;
            rowGroup.Rows.Add(row);

            bool first = true;
            foreach(GridViewDataColumn col in visibleColumns)
            {
                row.Cells.Add(new TableCell(new Paragraph(new Run(col.Header.ToString())){TextAlignment = (first ? TextAlignment.Left : TextAlignment.Center)}) { ColumnSpan = first ? 3 : 1, BorderThickness = new Thickness(0, 0, 0, 1), BorderBrush = Brushes.SlateGray });

                first = false;
            }

            foreach(dynamic picker in pickers)
            {
                // Each row is built from the same visible columns and passed 3, the span given to
                // the first heading cell.
                rowGroup.Rows.Add(PrintingExtensions.BuildRow(picker, visibleColumns, 3, null));
            }
        }

        /// <summary>
        /// A two-cell row with a bottom border: house details on the left and the target text on
        /// the right.
        /// </summary>
        private void BuildHeader(FlowDocument doc)
        {
            Table headerTable = new Table();
            doc.Blocks.Add(headerTable);
            headerTable.Columns.Add(new TableColumn());
            headerTable.Columns.Add(new TableColumn());

            TableRowGroup rowGroup = new TableRowGroup();
            headerTable.RowGroups.Add(rowGroup);

            TableRow headerRow = new TableRow();
            rowGroup.Rows.Add(headerRow);

            headerRow.Cells.Add(new TableCell(BuildHouseInfo()) { BorderThickness = new Thickness(0, 0, 0, 1), BorderBrush = Brushes.SlateGray });
            headerRow.Cells.Add(new TableCell(BuildTargetInfo()) { BorderThickness = new Thickness(0, 0, 0, 1), BorderBrush = Brushes.SlateGray });
        }

        /// <summary>
        /// Joins whichever targets are positive. For example, a value and a yield give "Target:
        /// &lt;value&gt; and 20.00 per m²", and a yield alone gives "Target: 20.00 per m²". With
        /// neither, only "Target:  per m²" remains.
        /// </summary>
        private Block BuildTargetInfo()
        {
            string text = "Target: ";

            if(TargetValuePerMetre > 0)
            {
                text += String.Format("{0}", TargetValuePerMetre.ToCurrencyString());
                if(TargetYieldPerMetre > 0)
                {
                    text += " and ";
                }
            }

            if(TargetYieldPerMetre > 0)
            {
                text += String.Format("{0:N2}", TargetYieldPerMetre);
            }

            text += " per m²";

            return new Paragraph(new Run(text)) {FontWeight = FontWeights.Bold, TextAlignment = TextAlignment.Right, FontSize = 24};
        }

        private Block BuildHouseInfo()
        {
            // Uses Supervisor's string form. A null supervisor leaves that slot empty, because
            // String.Format writes null arguments as empty text.
            return new Paragraph(new Run(String.Format("{0}    Flush {1}    {2}", HouseName, Flush, Supervisor))){FontSize = 24};
        }

        /// <summary>
        /// Starts from the farm's configured unit in the constructor and changes only when
        /// assigned.
        /// </summary>
        public WeightUnit SelectedWeightUnit
        {
            get
            {
                return selectedWeightUnit;
            }
            set
            {
                if(value == selectedWeightUnit)
                    return;
                selectedWeightUnit = value;
                NotifyOfPropertyChange(() => SelectedWeightUnit);
            }
        }

        private List<GridViewDataColumn> columns;

        public List<GridViewDataColumn> Columns
        {
            get
            {
                return columns;
            }
            set
            {
                // The check compares references, so changes inside the same list object raise no
                // notification. SetCategories always assigns a new list.
                if(Equals(value, columns))
                    return;
                columns = value;
                NotifyOfPropertyChange(() => Columns);
            }
        }
    }
}
