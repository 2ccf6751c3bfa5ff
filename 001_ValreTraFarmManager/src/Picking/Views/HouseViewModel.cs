using System.ComponentModel;
using System.Runtime.CompilerServices;
using ValreTra.FarmManager.Houses.Data;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// A house that can be selected.
    /// </summary>
    public class HouseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the house.
        /// </summary>
        public HouseData House { get; set; }

        private bool isSelected;
        /// <summary>
        /// Gets or sets a value indicating whether the house is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Unchanged values raise no PropertyChanged, so a binding writing back the same
                // value triggers nothing.
                if (isSelected == value) return;
                isSelected = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Local copy, so an unsubscribe between the check and the call cannot leave null to
            // invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
