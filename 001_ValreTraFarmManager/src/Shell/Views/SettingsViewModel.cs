/*
 * Reads the stored server name and https flag each time it is shown, then lets the user edit them.
 * Save raises SaveSettings with a trimmed copy, then closes itself and the shell's modal view.
 * Cancel closes the same way without raising anything. The ServerName setter also re-announces
 * CanSave, which is how the Save button follows the name being typed.
 */
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Shell.Entites;
using ValreTra.FarmManager.UI;
using System;

namespace ValreTra.FarmManager.Shell.Views
{
    /// <summary>
    /// Modal screen for the device's settings: the farm's server and whether it is reached over
    /// https. It opens with the stored values and hands the edited ones on when saved.
    /// </summary>
    public class SettingsViewModel : ModalViewModelBase, ISettingsView
    {
        public event Action<Settings> SaveSettings;

        string serverName;
        public string ServerName
        {
            get { return serverName; }
            set
            {
                serverName = value;
                NotifyOfPropertyChange(() => ServerName);
                // CanSave is computed from serverName, so each change of the name must be
                // announced for it too, or the Save state would stay stale.
                NotifyOfPropertyChange(() => CanSave);
            }
        }

        bool isSecured;
        public bool IsSecured
        {
            get { return isSecured; }
            set
            {
                isSecured = value;
                NotifyOfPropertyChange(() => IsSecured);
            }
        }

        public override void Show()
        {
            var settings = ServiceLocator.Current.GetInstance<ILocalSettings>();
            ServerName = settings.AsString(ConfigurationService.NameKey);
            IsSecured = settings.AsBoolean(ConfigurationService.SecuredKey);

            shell.ShowInModal(this);
            base.Show();
        }

        /// <summary>
        /// Whitespace counts as empty, so "   " keeps Save disabled; Save then trims, e.g. " farm1
        /// " is sent as "farm1".
        /// </summary>
        public bool CanSave => !string.IsNullOrWhiteSpace(serverName);

        public void Save()
        {
            SaveSettings?.Invoke(new Settings { ServerName = serverName.Trim(), IsSecured = isSecured });
            Close();
            shell.CloseModalView(true);
        }

        public void Cancel()
        {
            Close();
            shell.CloseModalView(true);
        }
    }
}
