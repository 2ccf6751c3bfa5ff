/*
 * Lists crop plans with three callbacks: AddPlan takes no argument, while EditPlan and DeletePlan
 * receive a plan.
 */
using ValreTra.FarmManager.Planning.Data;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Planning.Views
{
    public interface ICropPlanSetupView: IView
    {
        void Show(List<CropPlan> plans);
        Action AddPlan { get; set; }
        Action<CropPlan> EditPlan { get; set; }
        Action<CropPlan> DeletePlan { get; set; }
    }
}
