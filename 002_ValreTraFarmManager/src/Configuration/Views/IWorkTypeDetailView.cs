/*
 * Work type detail view contract. Show passes the work type with its bonuses, breaks and the full
 * work type list. Events carry saves of the work type, bonuses and breaks, and deletes of bonuses
 * and breaks.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Configuration.Entities;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Configuration.Views
{
    public interface IWorkTypeDetailView : IView
    {
        void Show(WorkTypeData workType, List<IWorkTypeBonus> bonus,List<WorkTypeBreakData> breaks, List<WorkTypeData> workTypes);

        event Action<IWorkTypeBonus> SaveBonus;
        event Action<WorkTypeBreakData> SaveBreak;
        event Action<WorkTypeData> SaveWorkType;

        event Action<IWorkTypeBonus> DeleteBonus;
        event Action<WorkTypeBreakData> DeleteBreak;
    }
}
