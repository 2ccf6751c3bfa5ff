/*
 * Shows the application settings in the main content panel and passes them back through the Save
 * callback. Show must be called with the settings before the view is used. DoTest opens the email
 * test dialog against the same settings object.
 */
using System;
using FarmManager.Standard.Configuration.Entities;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Configuration.Entities;
using ValreTra.FarmManager.Properties;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Configuration.Views
{
    class SettingViewModel : ViewModelBase, ISettingView
    {
        private readonly IEmailService emailService;
        private Setting setting;
        public SettingViewModel(IEmailService emailService)
        {
            this.emailService = emailService;
        }
        public void Show(Setting settings)
        {
            this.Setting = settings;
            shell.ResetContentPanel();
            shell.ShowInContentPanel(this);
        }

        public override string Title => Resources.SETTINGS;

        public Setting Setting
        {
            get => setting;
            set
            {
                if (Equals(value, setting))
                {
                    return;
                }
                setting = value;
                NotifyOfPropertyChange(() => Setting);
            }
        }

        public void DoSave()
        {
            // If no Save callback has been assigned, nothing is stored, but the view still closes.
            this.Save?.Invoke(Setting);
            this.Close();
        }

        public void DoTest()
        {
            // The test view model displays itself from its constructor, so this instance does not
            // need to be kept.
            EmailTestViewModel m = new EmailTestViewModel(Setting, emailService);
        }
        public Action<Setting> Save { get; set; }
    }
}
