/*
 * Collects a new house's name and optional whole-number area in a modal dialog, allows adding only
 * while the input is valid, and sends an AddHouseRequest through the dispatcher from the service
 * locator. On success the modal closes and the callback passed to the view model receives the
 * house; on error the message is shown and the dialog stays open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Houses.Views
{
    /// <summary>
    /// Interaction logic for AddHouseView.xaml
    /// </summary>
    public partial class AddHouseView
    {
        public AddHouseView()
        {
            InitializeComponent();
        }
    }

    public class AddHouseViewModel : ModalViewModelBase
    {
        private readonly Action<HouseData> houseAdded;
        private string name;
        private string area;
        /// <summary>
        /// Set only as a side effect of int.TryParse in CanAdd, so Add uses the value parsed the
        /// last time CanAdd was evaluated.
        /// </summary>
        private int areaInt;

        public AddHouseViewModel(Action<HouseData> houseAdded)
        {
            if (houseAdded == null)
                throw new ArgumentNullException("houseAdded");

            this.houseAdded = houseAdded;
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                NotifyOfPropertyChange(() => CanAdd);
            }
        }

        public string Area
        {
            get { return area; }
            set
            {
                area = value;
                NotifyOfPropertyChange(() => CanAdd);
            }
        }

        /// <summary>
        /// Name must have non-whitespace text and area must be empty or an integer: "12" gives true
        /// and stores 12, while "abc" or " " gives false.
        /// </summary>
        public bool CanAdd
        {
            get { 
                return 
                    !string.IsNullOrWhiteSpace(name) &&
                    (string.IsNullOrEmpty(area) || int.TryParse(area, out areaInt));
            }
        }

        public void Add()
        {
            HouseData house = new HouseData();
            house.Name = name;
            house.Area = string.IsNullOrEmpty(area) ? 0 : areaInt;
            MessageHud.Show("Adding", false);
            var request = new AddHouseRequest
            {
                House = house
            };
            var dispatcher = ServiceLocator.Current.GetInstance<IRequestDispatcher>();
            // The callback first dismisses the progress message; only a call without an exception
            // closes the dialog and invokes houseAdded, so a failed add keeps the typed values.
            dispatcher.Execute<AddHouseRequest, AddHouseResponse>(request, (req, res, ex) =>
            {
                MessageHud.Dismiss(null);
                if (ex != null)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
                shell.CloseModalView(true);
                houseAdded(house);
            });
        }

        public void Cancel()
        {
            // Confirmation is asked only when something was typed; answering No leaves the dialog
            // open.
            if(!string.IsNullOrWhiteSpace(name) || !string.IsNullOrWhiteSpace(area))
            {
                if (MessageBox.Show(Locale.Current.GetText("CANCEL_ADD_HOUSE"), Locale.Current.GetText("CANCEL"), MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    return;
                }
            }
            shell.CloseModalView(true);
        }
    }
}
