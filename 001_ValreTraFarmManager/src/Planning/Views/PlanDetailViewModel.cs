/*
 * Each setter ignores a value equal to the current one, so setting the same number neither
 * notifies nor, for Yield, calls TotalChanged. Only Yield reports to TotalChanged; the eight grade
 * values raise just their own change notices and reach no callback. Flush, DayOfFlush and
 * DayOfCrop are plain properties with no change notices, so the view does not see later edits to
 * them.
 */
using System;
using Caliburn.Micro;

namespace ValreTra.FarmManager.Planning.Views
{
    /// <summary>
    /// One day of a flush in the crop plan editor: the day's yield and its yield by grade. A change
    /// of yield calls TotalChanged so the editor's flush total follows.
    /// </summary>
    public class PlanDetailViewModel : PropertyChangedBase
    {
        private decimal yield;
        private decimal whiteCups;
        private decimal whiteButtons;
        private decimal whiteFlats;
        private decimal whiteValuePack;
        private decimal chestnutCups;
        private decimal chestnutButtons;
        private decimal chestnutFlats;
        private decimal chestnutValuePack;

        /// <summary>
        /// The editor sets this callback to hear about yield changes; while it is null, nobody is
        /// told.
        /// </summary>
        public Action<PlanDetailViewModel> TotalChanged { get; set; }

        /// <summary>
        /// This has no change notice, so the view does not see a later edit to it.
        /// </summary>
        public int Flush { get; set; }

        public int DayOfFlush { get; set; }

        public int DayOfCrop { get; set; }

        public decimal Yield
        {
            get { return yield; }
            set
            {
                // This guard stops a rebinding of the same yield from recomputing the flush total.
                if (value == yield) return;
                yield = value;
                NotifyOfPropertyChange(() => Yield);
                // The callback runs after the notice and gets this row, so the handler can read
                // the new yield from it.
                TotalChanged?.Invoke(this);
            }
        }

        public decimal WhiteCups
        {
            get { return whiteCups; }
            set
            {
                // The grade values are not passed to TotalChanged, so editing them leaves the
                // flush total as it was.
                if (value == whiteCups) return;
                whiteCups = value;
                NotifyOfPropertyChange(() => WhiteCups);
            }
        }

        public decimal WhiteButtons
        {
            get { return whiteButtons; }
            set
            {
                if (value == whiteButtons) return;
                whiteButtons = value;
                NotifyOfPropertyChange(() => WhiteButtons);
            }
        }

        public decimal WhiteFlats
        {
            get { return whiteFlats; }
            set
            {
                if (value == whiteFlats) return;
                whiteFlats = value;
                NotifyOfPropertyChange(() => WhiteFlats);
            }
        }

        public decimal WhiteValuePack
        {
            get { return whiteValuePack; }
            set
            {
                if (value == whiteValuePack) return;
                whiteValuePack = value;
                NotifyOfPropertyChange(() => WhiteValuePack);
            }
        }

        public decimal ChestnutCups
        {
            get { return chestnutCups; }
            set
            {
                if (value == chestnutCups) return;
                chestnutCups = value;
                NotifyOfPropertyChange(() => ChestnutCups);
            }
        }

        public decimal ChestnutButtons
        {
            get { return chestnutButtons; }
            set
            {
                if (value == chestnutButtons) return;
                chestnutButtons = value;
                NotifyOfPropertyChange(() => ChestnutButtons);
            }
        }

        public decimal ChestnutFlats
        {
            get { return chestnutFlats; }
            set
            {
                if (value == chestnutFlats) return;
                chestnutFlats = value;
                NotifyOfPropertyChange(() => ChestnutFlats);
            }
        }

        public decimal ChestnutValuePack
        {
            get { return chestnutValuePack; }
            set
            {
                if (value == chestnutValuePack) return;
                chestnutValuePack = value;
                NotifyOfPropertyChange(() => ChestnutValuePack);
            }
        }
    }
}
