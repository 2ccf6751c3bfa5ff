/*
 * Holds the application's display name and icon as one process-wide instance. The constructor
 * loads both from project resources, and a change to the name raises PropertyChanged so bound
 * views update when other code renames it.
 */
using ValreTra.FarmManager.Properties;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace ValreTra.FarmManager
{
    public class Brand : INotifyPropertyChanged
    {
        public static Brand Current { get; } = new Brand();

        private string appName;
        public string AppName
        {
            get { return appName; }
            internal set
            {
                // Skips the notification when the name is unchanged.
                if (value == appName) return;
                appName = value;
                OnPropertyChanged();
            }
        }

        public Icon Icon { get; set; }

        public Brand()
        {
            AppName = Resources.FARMMANAGER;
            Icon = Resources.FARMMANAGERIcon;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Generic form of the AppName setter: returns false and raises nothing when the value is
        /// equal under the default comparer, otherwise stores it and notifies.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
