/*
 * Holds the bindable state for one picked product, its crate and punnet counts and a visibility
 * value, raising PropertyChanged when they change; the PickedProductView user control alongside it
 * only loads its XAML.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Shell.Data;

namespace ValreTra.FarmManager.Picking.Views
{
    internal class PickedProductViewModel : INotifyPropertyChanged
    {
        private int crateCount;
        private int punnetCount;
        private Visibility visibility;
        public ProductData Product { get; set; }

        public Visibility Visibility
        {
            get
            {
                return this.visibility;
            }
            set
            {
                // Each setter returns early when the value is unchanged, so a repeated assignment
                // raises no notification.
                if (value == this.visibility) return;
                this.visibility = value;
                this.OnPropertyChanged("Visibility");
            }
        }

        public int CrateCount
        {
            get
            {
                return this.crateCount;
            }
            set
            {
                if (value == this.crateCount) return;
                this.crateCount = value;
                this.OnPropertyChanged("CrateCount");
            }
        }

        public int PunnetCount
        {
            get
            {
                return this.punnetCount;
            }
            set
            {
                if (value == this.punnetCount) return;
                this.punnetCount = value;
                this.OnPropertyChanged("PunnetCount");
            }
        }

        private static int maxCrates = 20;
        private static int maxPunnets = 50;

        /// <summary>
        /// Plain auto properties: changing them raises no PropertyChanged.
        /// </summary>
        public bool CanAddCrate { get; set; }

        public bool CanAddPunnet { get; set; }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters pass their names explicitly; a caller that omits the argument gets its own
        /// member name through CallerMemberName.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // Copying the handler first means an unsubscribe between the null check and the call
            // cannot leave a null delegate to invoke.
            var handler = this.PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Interaction logic for PickedProductView.xaml
    /// </summary>
    public partial class PickedProductView : UserControl
    {
        /// <summary>
        /// Loads the control's XAML layout.
        /// </summary>
        public PickedProductView()
        {
            InitializeComponent();
        }
    }
}
