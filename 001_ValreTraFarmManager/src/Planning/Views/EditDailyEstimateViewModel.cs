/*
 * Modal editor for one house's daily yield estimate, split into white and chestnut grades, each
 * measured as weight per tonne of compost. Show copies the flush, the date and each recognised
 * estimate from a HouseTotalData into the grade properties, then opens the modal. Every grade
 * setter recomputes the per-tonne, overall and per-area totals. Save writes the edited values back
 * into the same HouseTotalData instance that Show was given and hands it to the save callback.
 * Close drops the callback and closes the modal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Planning.Views
{
    public class EditDailyEstimateViewModel : ModalViewModelBase
    {
        /// <summary>
        /// compostWeight and area are set only by Show from the record's cycle and are not exposed;
        /// CaclulateTotals uses them to scale the per-tonne sum.
        /// </summary>
        private decimal compostWeight;
        private decimal area;
        private string house;
        private int flush;
        private DateTime date;
        private bool isWhite;
        private bool isChestnut;
        private decimal whiteCups;
        private decimal whiteButtons;
        private decimal whiteFlats;
        private decimal whiteGrade2;
        private decimal chestnutCups;
        private decimal chestnutButtons;
        private decimal chestnutFlats;
        private decimal chestnutGrade2;
        private decimal totalPerTonne;
        private decimal totalPerMeter;
        private decimal total;
        /// <summary>
        /// The record being edited; Save changes it in place rather than building a new one.
        /// </summary>
        private HouseTotalData data;
        private Action<HouseTotalData> saveAction;

        public void Show(HouseData house, bool isWhites, bool isChestnuts, Action<HouseTotalData> saveAction)
        {
            this.saveAction = saveAction;
        }

        public void Show(HouseData house, HouseTotalData total, bool isWhites, bool isChestnuts, Action<HouseTotalData> saveAction)
        {
            data = total;
            this.saveAction = saveAction;
            House = house.Name;
            Flush = total.Flush;
            Date = total.Date;
            IsWhite = isWhites;
            IsChestnut = isChestnuts;
            // A missing compost weight counts as 0, which makes Total and TotalPerMeter zero
            // whatever grades are entered. Both values are set before the loop so that the totals
            // recomputed by each grade setter use this cycle's figures.
            compostWeight = total.Cycle.CompostWeight ?? 0;
            area = (decimal)total.Cycle.Area;
            // Estimate types are matched by exact, case-sensitive string, and any other type is
            // ignored. A grade with no matching estimate keeps whatever value this view model held
            // before.
            foreach (var estimate in total.Estimates)
            {
                switch (estimate.Type)
                {
                    case "WhiteCups":
                        WhiteCups = estimate.WeightPerTonne;
                        break;
                    case "WhiteButtons":
                        WhiteButtons = estimate.WeightPerTonne;
                        break;
                    case "WhiteFlats":
                        WhiteFlats = estimate.WeightPerTonne;
                        break;
                    case "WhiteGrade2":
                        WhiteGrade2 = estimate.WeightPerTonne;
                        break;
                    case "ChestnutCups":
                        ChestnutCups = estimate.WeightPerTonne;
                        break;
                    case "ChestnutButtons":
                        ChestnutButtons = estimate.WeightPerTonne;
                        break;
                    case "ChestnutFlats":
                        ChestnutFlats = estimate.WeightPerTonne;
                        break;
                    case "ChestnutGrade2":
                        ChestnutGrade2 = estimate.WeightPerTonne;
                        break;
                }
            }
            // The modal opens only after every field has been filled.
            shell.ShowInModal(this);
        }

        /// <summary>
        /// Worked example: grades summing to 12.5 per tonne with a compost weight of 40 give a
        /// Total of 500; with an area of 250 this gives a TotalPerMeter of 2.
        /// </summary>
        private void CaclulateTotals()
        {
            // All eight grades are summed whatever the IsWhite and IsChestnut flags say.
            var totalWeight = (WhiteCups + WhiteButtons + WhiteFlats + WhiteGrade2 + ChestnutCups + ChestnutButtons +
                               ChestnutFlats + ChestnutGrade2);
            TotalPerTonne = totalWeight;
            Total =  totalWeight * compostWeight;
            // A zero area yields 0 here, because decimal division by zero would throw
            // DivideByZeroException.
            TotalPerMeter = area == 0 ? 0 : Total / area;
        }

        public string House
        {
            get => house;
            set
            {
                if (value == house) return;
                house = value;
                NotifyOfPropertyChange(() => House);
            }
        }

        public int Flush
        {
            get => flush;
            set
            {
                if (value == flush) return;
                flush = value;
                NotifyOfPropertyChange(() => Flush);
            }
        }

        public DateTime Date
        {
            get => date;
            set
            {
                if (value.Equals(date)) return;
                date = value;
                NotifyOfPropertyChange(() => Date);
            }
        }

        public bool IsWhite
        {
            get => isWhite;
            set
            {
                if (value.Equals(isWhite)) return;
                isWhite = value;
                NotifyOfPropertyChange(() => IsWhite);
            }
        }

        public bool IsChestnut
        {
            get => isChestnut;
            set
            {
                if (value.Equals(isChestnut)) return;
                isChestnut = value;
                NotifyOfPropertyChange(() => IsChestnut);
            }
        }

        /// <summary>
        /// Each grade setter recomputes the totals after notifying, so all three total properties
        /// follow every edit.
        /// </summary>
        public decimal WhiteCups
        {
            get => whiteCups;
            set
            {
                if (value == whiteCups) return;
                whiteCups = value;
                NotifyOfPropertyChange(() => WhiteCups);
                CaclulateTotals();
            }
        }

        public decimal WhiteButtons
        {
            get => whiteButtons;
            set
            {
                if (value == whiteButtons) return;
                whiteButtons = value;
                NotifyOfPropertyChange(() => WhiteButtons);
                CaclulateTotals();
            }
        }

        public decimal WhiteFlats
        {
            get => whiteFlats;
            set
            {
                if (value == whiteFlats) return;
                whiteFlats = value;
                NotifyOfPropertyChange(() => WhiteFlats);
                CaclulateTotals();
            }
        }

        public decimal WhiteGrade2
        {
            get => whiteGrade2;
            set
            {
                if (value == whiteGrade2) return;
                whiteGrade2 = value;
                NotifyOfPropertyChange(() => WhiteGrade2);
                CaclulateTotals();
            }
        }

        public decimal ChestnutCups
        {
            get => chestnutCups;
            set
            {
                if (value == chestnutCups) return;
                chestnutCups = value;
                NotifyOfPropertyChange(() => ChestnutCups);
                CaclulateTotals();
            }
        }

        public decimal ChestnutButtons
        {
            get => chestnutButtons;
            set
            {
                if (value == chestnutButtons) return;
                chestnutButtons = value;
                NotifyOfPropertyChange(() => ChestnutButtons);
                CaclulateTotals();
            }
        }

        public decimal ChestnutFlats
        {
            get => chestnutFlats;
            set
            {
                if (value == chestnutFlats) return;
                chestnutFlats = value;
                NotifyOfPropertyChange(() => ChestnutFlats);
                CaclulateTotals();
            }
        }

        public decimal ChestnutGrade2
        {
            get => chestnutGrade2;
            set
            {
                if (value == chestnutGrade2) return;
                chestnutGrade2 = value;
                NotifyOfPropertyChange(() => ChestnutGrade2);
                CaclulateTotals();
            }
        }

        /// <summary>
        /// The total properties have public setters, but the next grade change overwrites any value
        /// set directly.
        /// </summary>
        public decimal TotalPerTonne
        {
            get => totalPerTonne;
            set
            {
                if (value == totalPerTonne) return;
                totalPerTonne = value;
                NotifyOfPropertyChange(() => TotalPerTonne);
            }
        }

        public decimal TotalPerMeter
        {
            get => totalPerMeter;
            set
            {
                if (value == totalPerMeter) return;
                totalPerMeter = value;
                NotifyOfPropertyChange(() => TotalPerMeter);
            }
        }

        public decimal Total
        {
            get => total;
            set
            {
                if (value == total) return;
                total = value;
                NotifyOfPropertyChange(() => Total);
            }
        }

        public void Save()
        {
            // Estimates are indexed by Type; ToDictionary throws ArgumentException if two
            // estimates share the same Type.
            var estimates =
                data.Estimates.ToDictionary(d => d.Type);
            // The summed per-tonne figure, the flush and each grade that has an estimate are
            // written back.
            SetGrade(estimates, "WhiteCups", WhiteCups);
            SetGrade(estimates, "WhiteButtons", WhiteButtons);
            SetGrade(estimates, "WhiteFlats", WhiteFlats);
            SetGrade(estimates, "WhiteGrade2", WhiteGrade2);
            SetGrade(estimates, "ChestnutCups", ChestnutCups);
            SetGrade(estimates, "ChestnutButtons", ChestnutButtons);
            SetGrade(estimates, "ChestnutFlats", ChestnutFlats);
            SetGrade(estimates, "ChestnutGrade2", ChestnutGrade2);
            // Only the per-tonne sum is stored on the record; Total and TotalPerMeter are for
            // display only.
            data.EstimatedWeightPerTonne = TotalPerTonne;
            data.Flush = Flush;
            saveAction?.Invoke(data);
        }

        /// <summary>
        /// A grade with no existing estimate is skipped, so Save never adds new estimate entries.
        /// </summary>
        private static void SetGrade(Dictionary<string, HouseEstimate> estimates, string type, decimal value)
        {
            if (estimates.TryGetValue(type, out var estimate))
                estimate.WeightPerTonne = value;
        }

        /// <summary>
        /// Once the callback is cleared, a later Save still changes the record but no longer
        /// reports it to the caller.
        /// </summary>
        public override void Close()
        {
            base.Close();
            saveAction = null;
            shell.CloseModalView();
        }
    }
}
