/*
 * Home screen whose list of actions can be read or replaced.
 */
using ValreTra.FarmManager.UI;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Shell.Views
{
    /// <summary>
    /// IHomeView
    /// </summary>
    public interface IHomeView: IView
    {
        List<IHomeAction> Actions { get; set; }
    }
}
