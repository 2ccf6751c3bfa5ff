/*
 * Modal editor for one existing house. The constructor copies the house into editable fields. Save
 * writes them back into the same HouseData object and sends an UpdateHouseRequest. On failure the
 * object's old values are restored and the modal stays open; on success the modal closes and
 * houseUpdated is called with the edited house.
 */
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.UI;
using System;

namespace ValreTra.FarmManager.Houses.Views
{
    public class UpdateHouseViewModel : ModalViewModelBase
    {
        private readonly HouseData house;
        private readonly Action<HouseData> houseUpdated;

        string name;
        string area;
        int areaInt;
        bool active;
        bool originalActiveValue;

        public UpdateHouseViewModel(HouseData house, Action<HouseData> houseUpdated)
        {
            if (house == null) {  throw new ArgumentNullException("house");  }
            if (houseUpdated == null) {  throw new ArgumentNullException("houseUpdated");  }
            
            this.house = house;
            this.houseUpdated = houseUpdated;

            Name = house.Name;
            Area = house.Area.ToString();
			// Only "N", in any case, reads as inactive; null or any other value counts as active.
			Active = string.Equals(house.Active, "N", StringComparison.OrdinalIgnoreCase) == false;
            originalActiveValue = Active;
        }

        public string Name
        {
            get { return name; }
            set { name = value; NotifyOfPropertyChange(nameof(CanSave)); }
        }

        public string Area
        {
            get { return area; }
            set { area = value; NotifyOfPropertyChange(nameof(CanSave)); }
        }

        public bool Active
        {
            get { return active; }
            set
            {
                if (value == active) return;

                active = value;
                NotifyOfPropertyChange(() => Active);
            }
        }

        /// <summary>
        /// Besides guarding Save, this fills areaInt, which Save reads: an Area of "120" parses to
        /// 120 here. An empty Area is allowed and saved as 0.
        /// </summary>
        public bool CanSave => !string.IsNullOrWhiteSpace(name)
                               && (string.IsNullOrEmpty(area) || int.TryParse(area, out areaInt));

        public void Save()
        {
            // Kept so the shared object can be rolled back if the request fails.
            var originalName = house.Name;
            var originalArea = house.Area;
            var originalActive = house.Active;

            house.Name = name;
            house.Area = string.IsNullOrEmpty(area) ? 0 : areaInt;
            house.Active = Active ? "Y" : "N";

            var req = new UpdateHouseRequest { House = house };
            var requestDispatcher = ServiceLocator.Current.GetInstance<IRequestDispatcher>();

            requestDispatcher.Execute<UpdateHouseRequest, UpdateHouseResponse>(req, (request, response, ex) =>
            {
                if (ex != null)
                {
                    house.Name = originalName;
                    house.Area = originalArea;
                    house.Active = originalActive;
                    return;
                }

                // The modal is closed before houseUpdated runs.
                shell.CloseModalView();

                houseUpdated.Invoke(house);
            });
        }

        public void Cancel()
        {
            // Edits live only in this view model's fields until Save, so closing leaves the house
            // untouched.
            shell.CloseModalView();
        }
    }
}
