/*
 * Raises SaveSettings carrying a Settings object; nothing is pushed into it.
 */
using ValreTra.FarmManager.Shell.Entites;
using ValreTra.FarmManager.UI;
using System;

namespace ValreTra.FarmManager.Shell.Views
{
    public interface ISettingsView: IView
    {
        event Action<Settings> SaveSettings;
    }
}
