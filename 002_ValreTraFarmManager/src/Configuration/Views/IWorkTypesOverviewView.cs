using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Configuration.Views
{
    /// <summary>
    /// Lists work types and raises events to open one or add a new one.
    /// </summary>
    public interface IWorkTypesOverviewView : IView
    {
        /// <summary>
        /// Sets the new work type list data to display on the view
        /// </summary>
        /// <param name="workTypes"></param>
        void Show(List<WorkTypeData> workTypes);

        /// <summary>
        /// Displays the window
        /// </summary>
        void Display();

        /// <summary>
        /// Raised with the work type whose details should open.
        /// </summary>
        event Action<WorkTypeData> LoadWorkTypeDetails;

        event Action AddWorkType;

        /// <summary>
        /// Raised when the view has been displayed to the user
        /// </summary>
        event Action Displayed;
    }
}
