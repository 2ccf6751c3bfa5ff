/*
 * Holds one work type with its bonuses and breaks for editing, and hands every change out through
 * events instead of storing anything itself. The Show overload with arguments fills the lists and
 * links the chosen non-picking work type; the add and edit commands read WorkType and the
 * collections it sets. Each bonus or break modal calls back here, and the callback updates the
 * local collection before raising SaveBonus, SaveBreak, DeleteBonus or DeleteBreak. The add guards
 * depend on WorkType's Guid and are re-raised after Show and on every WorkTypeUpdated event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Configuration.Entities;
using ValreTra.FarmManager.Configuration.Events;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Configuration.Views
{
    /// <summary>
    /// Edits one work type; its bonuses and breaks open in EditBonusViewModel and
    /// EditBreakViewModel, and new ones can be added once the work type is stored.
    /// </summary>
    public class WorkTypeDetailViewModel : ViewModelBase, IWorkTypeDetailView
    {
        /// <summary>
        /// Backs WorkType; it is only set from the Show overload that takes the data.
        /// </summary>
        private WorkTypeData workType;
        private IWorkTypeBonus selectedBonus;
        private WorkTypeBreakData selectedBreak;

        public WorkTypeDetailViewModel()
        {
            // A new work type gets its Guid when its save is handled, which is announced by
            // WorkTypeUpdated.
            ServiceLocator.Current.GetInstance<IEventAggregator>().Subscribe<WorkTypeUpdated>(WorkTypeSaved, ThreadOption.UIThread);
        }

        public override string Title => Locale.Current.GetText("CONFIGURATION_WORKTYPES");

        /// <summary>
        /// Only places the screen in the content panel; the data arrives through the other Show
        /// overload.
        /// </summary>
        public override void Show()
        {
            base.Show();
            shell.ShowInContentPanel(this);
        }

        /// <summary>
        /// The lists are copied into new observable collections, so adding or removing rows here
        /// leaves the caller's lists as they were, while the items themselves are shared.
        /// </summary>
        public void Show(WorkTypeData workType, List<IWorkTypeBonus> bonus, List<WorkTypeBreakData> breaks, List<WorkTypeData> workTypes)
        {
            Bonuses = new ObservableCollection<IWorkTypeBonus>(bonus);
            Breaks = new ObservableCollection<WorkTypeBreakData>(breaks);
            NonPickingWorkTypes = workTypes;
            // The three properties have private auto-setters that raise nothing, so the bindings
            // are told here.
            NotifyOfPropertyChange(() => Bonuses);
            NotifyOfPropertyChange(() => Breaks);
            NotifyOfPropertyChange(() => NonPickingWorkTypes);
            // The combo box selects by reference, so the link points at the listed work type,
            // set once the list is in place.
            workType.NonPickingWorktype = workTypes.FirstOrDefault(w => w.Guid == workType.NonPickingWorktypeGuid);
            // WorkType's setter notifies only WorkType, so NotifyCanAdd is needed for the add
            // guards that read it.
            WorkType = workType;
            NotifyCanAdd();
        }

        public WorkTypeData WorkType
        {
            get => workType;
            private set
            {
                workType = value;
                NotifyOfPropertyChange(() => WorkType);
            }
        }

        /// <summary>
        /// Every value of WorkTypeType, built afresh on each read for the type choice.
        /// </summary>
        public List<WorkTypeType> WorkTypeTypes => Enum.GetValues(typeof(WorkTypeType)).Cast<WorkTypeType>().ToList();

        /// <summary>
        /// The hourly work types a picking work type's other hours can be paid as.
        /// </summary>
        public List<WorkTypeData> NonPickingWorkTypes { get; private set; }

        public ObservableCollection<IWorkTypeBonus> Bonuses { get; private set; }

        public ObservableCollection<WorkTypeBreakData> Breaks { get; private set; }

        public IWorkTypeBonus SelectedBonus
        {
            get => selectedBonus;
            set
            {
                selectedBonus = value;
                NotifyOfPropertyChange(() => SelectedBonus);
                NotifyOfPropertyChange(() => CanEditBonus);
            }
        }

        public WorkTypeBreakData SelectedBreak
        {
            get => selectedBreak;
            set
            {
                selectedBreak = value;
                NotifyOfPropertyChange(() => SelectedBreak);
                NotifyOfPropertyChange(() => CanEditBreak);
            }
        }

        /// <summary>
        /// Guid.Empty marks a work type that has not been given its Guid yet; a new one stays
        /// blocked until the save is handled and WorkTypeUpdated re-raises this guard.
        /// </summary>
        public bool CanAddBonus => WorkType != null && WorkType.Guid != Guid.Empty;

        public bool CanAddBreak => CanAddBonus;

        public bool CanEditBonus => SelectedBonus != null;

        public bool CanEditBreak => SelectedBreak != null;

        /// <summary>
        /// Only raises SaveWorkType; with no handler nothing is stored and the add guards stay as
        /// they are.
        /// </summary>
        public void Save()
        {
            SaveWorkType?.Invoke(WorkType);
        }

        public void AddBonus()
        {
            // The new bonus is tied to WorkType.Guid, which is why adding waits for CanAddBonus.
            shell.ShowInModal(new EditBonusViewModel(WorkType.Guid, BonusAdded), true);
        }

        public void EditBonus()
        {
            // The selected bonus itself is edited; the callbacks save it as is or remove it from
            // Bonuses.
            shell.ShowInModal(new EditBonusViewModel(SelectedBonus, SaveBonusChanges, BonusDeleted), true);
        }

        public void AddBreak()
        {
            shell.ShowInModal(new EditBreakViewModel(WorkType.Guid, BreakAdded), true);
        }

        public void EditBreak()
        {
            shell.ShowInModal(new EditBreakViewModel(SelectedBreak, SaveBreakChanges, BreakDeleted), true);
        }

        /// <summary>
        /// Any WorkTypeUpdated refreshes the guards; the event is not checked against this work
        /// type.
        /// </summary>
        private void WorkTypeSaved(WorkTypeUpdated e)
        {
            NotifyCanAdd();
        }

        private void NotifyCanAdd()
        {
            NotifyOfPropertyChange(() => CanAddBonus);
            NotifyOfPropertyChange(() => CanAddBreak);
        }

        /// <summary>
        /// The row is shown first, then raised so the owner can store it.
        /// </summary>
        private void BonusAdded(IWorkTypeBonus bonus)
        {
            Bonuses.Add(bonus);
            SaveBonus?.Invoke(bonus);
        }

        private void SaveBonusChanges(IWorkTypeBonus bonus)
        {
            SaveBonus?.Invoke(bonus);
        }

        /// <summary>
        /// Remove matches by Equals; if the bonus isn't listed nothing is removed, but DeleteBonus
        /// is still raised.
        /// </summary>
        private void BonusDeleted(IWorkTypeBonus bonus)
        {
            Bonuses.Remove(bonus);
            DeleteBonus?.Invoke(bonus);
        }

        private void BreakAdded(WorkTypeBreakData workTypeBreak)
        {
            Breaks.Add(workTypeBreak);
            SaveBreak?.Invoke(workTypeBreak);
        }

        private void SaveBreakChanges(WorkTypeBreakData workTypeBreak)
        {
            SaveBreak?.Invoke(workTypeBreak);
        }

        private void BreakDeleted(WorkTypeBreakData workTypeBreak)
        {
            Breaks.Remove(workTypeBreak);
            DeleteBreak?.Invoke(workTypeBreak);
        }

        /// <summary>
        /// With no handler attached, a change stays only in the local collections.
        /// </summary>
        public event Action<IWorkTypeBonus> SaveBonus;
        public event Action<WorkTypeBreakData> SaveBreak;
        public event Action<WorkTypeData> SaveWorkType;

        public event Action<IWorkTypeBonus> DeleteBonus;
        public event Action<WorkTypeBreakData> DeleteBreak;
    }
}
