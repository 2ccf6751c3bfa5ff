/*
 * Editor for one crop plan: ShowForAdd opens it for a new plan, Show loads an existing one,
 * SavePlan returns the plan with its details, and DeletePlan passes the plan back.
 */
using ValreTra.FarmManager.Planning.Data;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Planning.Views
{
    public interface ICropPlanEditorView: IView
    {
        void ShowForAdd();
        void Show(CropPlan cropPlan);
        Action<CropPlan, List<CropPlanDetail>> SavePlan { get; set; }
        Action<CropPlan> DeletePlan { get; set; }
    }
}
