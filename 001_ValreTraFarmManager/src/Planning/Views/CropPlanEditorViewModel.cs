/*
 * Edits a crop plan as up to three flushes, each held as fourteen day rows in an observable
 * collection wrapped by a Telerik QueryableCollectionView whose filter hides rows past that
 * flush's length. ShowForAdd or Show must run first: they set the plan, refill the three
 * collections, set the lengths that drive the filters and display the view. Save rebuilds
 * plan.Details from the first N rows of each flush, computing each row's day of crop from the
 * start day, lengths and delays, and hands the plan and any unused old details to the SavePlan
 * callback. Close detaches the rows' total callbacks and empties the collections.
 */
using ValreTra.FarmManager.Planning.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using ValreTra.FarmManager.UI;
using Telerik.Windows.Data;
using FilterDescriptor = Telerik.Windows.Data.FilterDescriptor;

namespace ValreTra.FarmManager.Planning.Views
{
    public class CropPlanEditorViewModel : ViewModelBase, ICropPlanEditorView, IView
    {
        private CropPlan plan;

        /// <summary>
        /// Each flush collection holds fourteen rows with DayOfFlush 1 to 14 once ShowForAdd or
        /// Show has run; the filters below decide how many of them are visible.
        /// </summary>
        private readonly ObservableCollection<PlanDetailViewModel> firstFlush = new ObservableCollection<PlanDetailViewModel>();
        private readonly ObservableCollection<PlanDetailViewModel> secondFlush = new ObservableCollection<PlanDetailViewModel>();
        private readonly ObservableCollection<PlanDetailViewModel> thirdFlush = new ObservableCollection<PlanDetailViewModel>();
        /// <summary>
        /// A value of 1 means a third flush is included: Save writes flush 3 rows only when this is
        /// 1, and Show sets it to 0 when the plan has no flush 3 details.
        /// </summary>
        private int numberOfFlushes = 1;
        private bool hasThirdFlush = true;
        private bool isChestnut;
        private bool isWhite;
        /// <summary>
        /// Defaults match the values ShowForAdd assigns; with them flush 1 covers crop days 17 to
        /// 23, flush 2 days 25 to 30 and flush 3 days 32 to 37.
        /// </summary>
        private int firstFlushStartDay = 17;
        private int firstFlushLength = 7;
        private int secondFlushDelay = 1;
        private int secondFlushLength = 6;
        private int thirdFlushDelay = 1;
        private int thirdFlushLength = 6;
        private string name;
        private bool isAdding;
        /// <summary>
        /// Each filter keeps rows whose DayOfFlush is at most the matching length; the length
        /// setters update the filter value so the grids follow the length.
        /// </summary>
        private readonly FilterDescriptor firstFlushFilter;
        private readonly FilterDescriptor secondFlushFilter;
        private readonly FilterDescriptor thirdFlushFilter;
        private bool canSave;

        /// <summary>
        /// The filters are built from the field defaults (7, 6 and 6) and attached to the views
        /// before any rows exist.
        /// </summary>
        public CropPlanEditorViewModel()
        {
            firstFlushFilter = new FilterDescriptor("DayOfFlush", FilterOperator.IsLessThanOrEqualTo, FirstFlushLength);
            secondFlushFilter = new FilterDescriptor("DayOfFlush", FilterOperator.IsLessThanOrEqualTo, SecondFlushLength);
            thirdFlushFilter = new FilterDescriptor("DayOfFlush", FilterOperator.IsLessThanOrEqualTo, ThirdFlushLength);
            FirstFlushItems = new QueryableCollectionView(firstFlush);
            SecondFlushItems = new QueryableCollectionView(secondFlush);
            ThirdFlushItems = new QueryableCollectionView(thirdFlush);
            FirstFlushItems.FilterDescriptors.Add(firstFlushFilter);
            SecondFlushItems.FilterDescriptors.Add(secondFlushFilter);
            ThirdFlushItems.FilterDescriptors.Add(thirdFlushFilter);

        }

        public override string Title
        {
            get
            {
                return isAdding ? "New Crop Plan" : "Update Crop Plan";
            }
        }


        public string Name
        {
            get { return name; }
            set
            {
                if (value == name) return;
                name = value;
                NotifyOfPropertyChange(() => Name);
                // Saving is allowed only while the name has non-whitespace text; a null or blank
                // name disables Save.
                CanSave = !string.IsNullOrWhiteSpace(Name);
            }
        }

        public bool IsWhite
        {
            get { return isWhite; }
            set
            {
                if (value.Equals(isWhite)) return;
                isWhite = value;
                NotifyOfPropertyChange(() => IsWhite);
            }
        }

        public bool IsChestnut
        {
            get { return isChestnut; }
            set
            {
                if (value.Equals(isChestnut)) return;
                isChestnut = value;
                NotifyOfPropertyChange(() => IsChestnut);
            }
        }

        public int NumberOfFlushes
        {
            get { return numberOfFlushes; }
            set
            {
                if (value == numberOfFlushes) return;
                numberOfFlushes = value;
                NotifyOfPropertyChange(() => NumberOfFlushes);
                // Only the value 1 turns the third flush on; any other number turns it off.
                HasThirdFlush = value == 1;
            }
        }
        public bool HasThirdFlush
        {
            get { return hasThirdFlush; }
            set
            {
                if (value.Equals(hasThirdFlush)) return;
                hasThirdFlush = value;
                NotifyOfPropertyChange(() => HasThirdFlush);
            }
        }

        // First Flush
        public int FirstFlushStartDay
        {
            get { return firstFlushStartDay; }
            set
            {
                if (value == firstFlushStartDay) return;
                firstFlushStartDay = value;
                NotifyOfPropertyChange(() => FirstFlushStartDay);
            }
        }

        public int FirstFlushLength
        {
            get { return firstFlushLength; }
            set
            {
                if (value == firstFlushLength) return;
                firstFlushLength = value;
                NotifyOfPropertyChange(() => FirstFlushLength);
                // Moving the filter threshold and refreshing changes the visible rows, for example
                // a length of 5 hides days 6 to 14 and the total then sums only days 1 to 5.
                firstFlushFilter.Value = FirstFlushLength;
                FirstFlushItems.Refresh();
            }
        }

        // Second Flush
        public int SecondFlushDelay
        {
            get { return secondFlushDelay; }
            set
            {
                if (value == secondFlushDelay) return;
                secondFlushDelay = value;
                NotifyOfPropertyChange(() => SecondFlushDelay);
            }
        }

        public int SecondFlushLength
        {
            get { return secondFlushLength; }
            set
            {
                if (value == secondFlushLength) return;
                secondFlushLength = value;
                NotifyOfPropertyChange(() => SecondFlushLength);
                // Same step as for flush 1: the filter threshold follows the new length and the
                // view is refreshed.
                secondFlushFilter.Value = SecondFlushLength;
                SecondFlushItems.Refresh();
            }
        }

        //Third Flush
        public int ThirdFlushDelay
        {
            get { return thirdFlushDelay; }
            set
            {
                if (value == thirdFlushDelay) return;
                thirdFlushDelay = value;
                NotifyOfPropertyChange(() => ThirdFlushDelay);
            }
        }

        public int ThirdFlushLength
        {
            get { return thirdFlushLength; }
            set
            {
                if (value == thirdFlushLength) return;
                thirdFlushLength = value;
                NotifyOfPropertyChange(() => ThirdFlushLength);
                // Same step as for flush 1: the filter threshold follows the new length and the
                // view is refreshed.
                thirdFlushFilter.Value = ThirdFlushLength;
                ThirdFlushItems.Refresh();
            }
        }

        public QueryableCollectionView FirstFlushItems { get; private set; }
        public QueryableCollectionView SecondFlushItems { get; private set; }
        public QueryableCollectionView ThirdFlushItems { get; private set; }

        /// <summary>
        /// Sums the yield of the filtered view only, so rows hidden by the flush length never
        /// count; an empty view gives zero.
        /// </summary>
        public decimal FlushOneTotal
        {
            get
            {
                var total = default(decimal);
                foreach (var detailViewModel in FirstFlushItems.Cast<PlanDetailViewModel>())
                {
                    total += detailViewModel.Yield;
                }
                return total;
            }
        }

        public decimal FlushTwoTotal
        {
            get
            {
                var total = default(decimal);
                foreach (var detailViewModel in SecondFlushItems.Cast<PlanDetailViewModel>())
                {
                    total += detailViewModel.Yield;
                }
                return total;
            }
        }

        public decimal FlushThreeTotal
        {
            get
            {
                var total = default(decimal);
                foreach (var detailViewModel in ThirdFlushItems.Cast<PlanDetailViewModel>())
                {
                    total += detailViewModel.Yield;
                }
                return total;
            }
        }

        public bool CanSave
        {
            get { return canSave; }
            set
            {
                if (value.Equals(canSave)) return;
                canSave = value;
                NotifyOfPropertyChange(() => CanSave);
            }
        }

        /// <summary>
        /// Does nothing unless a name is set and a SavePlan callback is attached; the plan is only
        /// changed after both checks pass.
        /// </summary>
        public void Save()
        {
            if (!CanSave) return;

            var save = SavePlan;
            if (save == null) return;

            plan.Name = Name;
            plan.IsActive = true;
            plan.Unit = PlanUnit.Tonne;
            plan.IsWhites = IsWhite;
            plan.IsChestnuts = IsChestnut;


            // Existing details are reused in their stored order, each taken from the front of this
            // list; whatever is left after all three flushes is passed to the callback along with
            // the plan.
            var unassigned = plan.Details ?? new List<CropPlanDetail>();
            plan.Details = new List<CropPlanDetail>();

            // Flush 1
            for (var i = 0; i < firstFlushLength; i++)
            {
                var det = firstFlush[i];
                var existing = unassigned.FirstOrDefault() ?? new CropPlanDetail();
                unassigned.Remove(existing);
                // Day of crop counts from the start day, for example start 17 with day of flush 1
                // gives 17 and day 7 gives 23.
                existing.DayOfCrop = FirstFlushStartDay + det.DayOfFlush - 1;
                existing.Flush = 1;
               MapValues(existing, det);
                plan.Details.Add(existing);
            }

            // Flush 2
            for (var i = 0; i < secondFlushLength; i++)
            {
                var det = secondFlush[i];
                var existing = unassigned.FirstOrDefault() ?? new CropPlanDetail();
                unassigned.Remove(existing);
                // Flush 2 starts after flush 1 plus the delay: with start 17, length 7 and delay
                // 1, day of flush 1 becomes 17 + 7 + 1 + 1 - 1 = 25, leaving day 24 empty.
                existing.DayOfCrop = FirstFlushStartDay + firstFlushLength + secondFlushDelay + det.DayOfFlush - 1;
                existing.Flush = 2;
                MapValues(existing, det);

                plan.Details.Add(existing);
            }
            // Flush 3
            if (NumberOfFlushes == 1)
            {
                for (var i = 0; i < thirdFlushLength; i++)
                {
                    var det = thirdFlush[i];
                    var existing = unassigned.FirstOrDefault() ?? new CropPlanDetail();
                    unassigned.Remove(existing);
                    // With the defaults, day of flush 1 here becomes 17 + 7 + 1 + 6 + 1 + 1 - 1 =
                    // 32, one free day after flush 2 ends on 30.
                    existing.DayOfCrop = FirstFlushStartDay + firstFlushLength + secondFlushDelay + secondFlushLength + thirdFlushDelay +
                                         det.DayOfFlush - 1;
                    existing.Flush = 3;
                    MapValues(existing, det);

                    plan.Details.Add(existing);
                }
            }

            // The view closes only after the callback returns; an exception from the callback
            // leaves it open.
            save(plan, unassigned);
            Close();
        }

        /// <summary>
        /// Copies every grade figure from the row to the stored detail; the value pack figures are
        /// stored in the Grade2 fields.
        /// </summary>
        private static void MapValues(CropPlanDetail existing, PlanDetailViewModel det)
        {
            existing.Yield = det.Yield;
            existing.WhiteCups = det.WhiteCups;
            existing.WhiteButtons = det.WhiteButtons;
            existing.WhiteFlats = det.WhiteFlats;
            existing.WhiteGrade2 = det.WhiteValuePack;
            existing.ChestnutCups = det.ChestnutCups;
            existing.ChestnutButtons = det.ChestnutButtons;
            existing.ChestnutFlats = det.ChestnutFlats;
            existing.ChestnutGrade2 = det.ChestnutValuePack;
        }

        /// <summary>
        /// Property setters skip unchanged values, so assigning the same lengths may not refresh
        /// the views; the explicit Refresh calls after filling the rows make the filters apply.
        /// </summary>
        public void ShowForAdd()
        {
            isAdding = true;
            plan = new CropPlan();
            firstFlush.Clear();
            secondFlush.Clear();
            thirdFlush.Clear();
            Name = null;
            IsWhite = false;
            IsChestnut = false;
            FirstFlushStartDay = 17;
            FirstFlushLength = 7;
            SecondFlushDelay = 1;
            SecondFlushLength = 6;
            NumberOfFlushes = 1;
            ThirdFlushDelay = 1;
            ThirdFlushLength = 6;

            // add some initial values
            for (var d = 1; d <= 14; d++)
            {
                // Each row's TotalChanged callback raises a change for its flush total, so the
                // bound total updates when a row's figures change.
                var det = new PlanDetailViewModel() { DayOfFlush = d, Flush = 1, TotalChanged = _ => NotifyOfPropertyChange("FlushOneTotal") };
                firstFlush.Add(det);
                det = new PlanDetailViewModel() { DayOfFlush = d, Flush = 2, TotalChanged = _ => NotifyOfPropertyChange("FlushTwoTotal") };
                secondFlush.Add(det);
                det = new PlanDetailViewModel() { DayOfFlush = d, Flush = 3, TotalChanged = _ => NotifyOfPropertyChange("FlushThreeTotal") };
                thirdFlush.Add(det);
            }

            FirstFlushItems.Refresh();
            SecondFlushItems.Refresh();
            ThirdFlushItems.Refresh();

            shell.ShowInContentPanel(this, true);
        }

        /// <summary>
        /// Rebuilds rows from the plan's stored details; plan.Details is enumerated directly here,
        /// so the plan must have a details list.
        /// </summary>
        public void Show(CropPlan cropPlan)
        {
            isAdding = false;
            plan = cropPlan;
            firstFlush.Clear();
            secondFlush.Clear();
            thirdFlush.Clear();
            Name = cropPlan.Name;
            IsChestnut = cropPlan.IsChestnuts;
            IsWhite = cropPlan.IsWhites;

            var flush1StartDay = 0;
            var flush1Length = 0;
            var flush2StartDay = 0;
            var flush2Length = 0;
            var flush3StartDay = 0;
            var flush3Length = 0;

            // Ordering by day of crop lets each flush's first detail supply its start day and lets
            // the row count give the day of flush.
            foreach (var detail in plan.Details.OrderBy(d=>d.DayOfCrop))
            {
                var det = new PlanDetailViewModel
                {
                    Yield = detail.Yield,
                    WhiteButtons = detail.WhiteButtons,
                    WhiteCups = detail.WhiteCups,
                    WhiteFlats = detail.WhiteFlats,
                    WhiteValuePack = detail.WhiteGrade2,
                    ChestnutButtons = detail.ChestnutButtons,
                    ChestnutCups = detail.ChestnutCups,
                    ChestnutFlats = detail.ChestnutFlats,
                    ChestnutValuePack = detail.ChestnutGrade2,
                    Flush = detail.Flush,
                    DayOfCrop = detail.DayOfCrop

                };

                // Details with a flush number other than 1, 2 or 3 are skipped, and the day of
                // flush comes from the position within the flush, not from a stored value.
                switch (detail.Flush)
                {
                    case 1:
                        if (flush1Length == 0)
                        {
                            flush1StartDay = detail.DayOfCrop;
                        }
                        flush1Length ++;
                        det.DayOfFlush = flush1Length;
                        firstFlush.Add(det);
                        det.TotalChanged = _ => NotifyOfPropertyChange("FlushOneTotal");
                        break;
                    case 2:
                        if (flush2Length == 0)
                        {
                            flush2StartDay = detail.DayOfCrop;
                        }
                        flush2Length ++;
                        det.DayOfFlush = flush2Length;
                        secondFlush.Add(det);
                        det.TotalChanged = _ => NotifyOfPropertyChange("FlushTwoTotal");
                        break;
                    case 3:
                        if (flush3Length == 0)
                        {
                            flush3StartDay = detail.DayOfCrop;
                        }
                        flush3Length ++;
                        det.DayOfFlush = flush3Length;
                        thirdFlush.Add(det);
                        det.TotalChanged = _ => NotifyOfPropertyChange("FlushThreeTotal");
                        break;
                }

            }

            // fill up the rest - empty places if not already suppiled
            var f1 = flush1Length;
            // Pads each flush to fourteen rows, continuing the day numbering, for example a flush
            // of 6 stored days gets rows 7 to 14.
            while (firstFlush.Count < 14)
            {
                f1++;
                var det = new PlanDetailViewModel{DayOfFlush = f1, Flush = 1, TotalChanged = _ => NotifyOfPropertyChange("FlushOneTotal") };
                firstFlush.Add(det);
            }

            var f2 = flush2Length;
            while (secondFlush.Count < 14)
            {
                f2++;
                var det = new PlanDetailViewModel() { DayOfFlush = f2, Flush = 2, TotalChanged = _ => NotifyOfPropertyChange("FlushTwoTotal") };
                secondFlush.Add(det);
            }

            var f3 = flush3Length;
            while(thirdFlush.Count < 14)
            {
                f3++;
                var det = new PlanDetailViewModel() { DayOfFlush = f3, Flush = 3, TotalChanged = _ => NotifyOfPropertyChange("FlushThreeTotal") };
                thirdFlush.Add(det);
            }

           

            // Views are refreshed after all rows are added; the length setters below refresh them
            // again only when a length actually changes.
            FirstFlushItems.Refresh();
            SecondFlushItems.Refresh();
            ThirdFlushItems.Refresh();

            //trigger filters
            FirstFlushStartDay = flush1StartDay;
            FirstFlushLength = flush1Length;
            // Reverses the Save formula: flush 1 start 17 with length 7 and flush 2 start 25 gives
            // 25 - 24 = 1.
            SecondFlushDelay = flush2StartDay - (flush1StartDay + flush1Length);
            SecondFlushLength = flush2Length;
            // Sets the third flush flag only when flush 3 details were found.
            NumberOfFlushes = flush3Length != 0 ? 1 : 0;
            // With flush 2 starting on 25 for 6 days and flush 3 starting on 32 the delay is 32 -
            // 31 = 1; with no flush 3 details the delay and length fall back to 1 and 6.
            ThirdFlushDelay = flush3StartDay > 0 ? flush3StartDay - (flush2Length + flush2StartDay) : 1;
            ThirdFlushLength = flush3Length > 0 ? flush3Length : 6;
          
            shell.ShowInContentPanel(this, true);
        }

        /// <summary>
        /// Receives the updated plan and the old details no longer used by any flush.
        /// </summary>
        public Action<CropPlan, List<CropPlanDetail>> SavePlan { get; set; }

        public Action<CropPlan> DeletePlan { get; set; }

        /// <summary>
        /// Detaches each row's total callback before clearing, so the discarded rows no longer
        /// raise change notifications on this view model.
        /// </summary>
        public override void Close()
        {
            base.Close();

            foreach (var det in firstFlush)
                det.TotalChanged = null;
            foreach (var det in secondFlush)
                det.TotalChanged = null;
            foreach (var det in thirdFlush)
                det.TotalChanged = null;

            firstFlush.Clear();
            secondFlush.Clear();
            thirdFlush.Clear();
        }

        /// <summary>
        /// Needs a DeletePlan callback and a Yes answer to the confirmation before the plan is
        /// passed on and the view closed.
        /// </summary>
        public void Delete()
        {
            var del = DeletePlan;
            if (del == null) return;

            if(System.Windows.MessageBox.Show("Delete Plan?", Title, System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
            {
                del(plan);
                Close();
            }

        }

        /// <summary>
        /// Keeps any object that is not a plan row, and keeps a row only while its day of flush is
        /// within the flush 1 length.
        /// </summary>
        private bool FilterFirstFlush(object obj)
        {
            var det = obj as PlanDetailViewModel;
            if (det == null) return true;
            return det.DayOfFlush <= FirstFlushLength;
        }

        private bool FilterSecondFlush(object obj)
        {
            var det = obj as PlanDetailViewModel;
            if (det == null) return true;
            return det.DayOfFlush <= SecondFlushLength;
        }

        private bool FilterThirdFlush(object obj)
        {
            var det = obj as PlanDetailViewModel;
            if (det == null) return true;
            return det.DayOfFlush <= ThirdFlushLength;
        }
    }
}
