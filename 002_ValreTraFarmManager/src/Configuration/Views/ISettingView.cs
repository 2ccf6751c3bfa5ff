/*
 * Setting view contract: shows one Setting and calls the assignable Save delegate.
 */
using System;
using FarmManager.Standard.Configuration.Entities;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Configuration.Views
{
    public interface ISettingView : IView
    {
        void Show(Setting settings);
        Action<Setting> Save { get; set; }
    }
}
