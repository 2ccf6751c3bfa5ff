/*
 * Lists the houses and opens the add and edit modals. After either modal finishes, the list is
 * rebuilt sorted by name, and the change is announced so bindings pick up the new collection.
 */
using Caliburn.Micro;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ValreTra.FarmManager.Houses.Views
{
	public class HousesViewModel : ViewModelBase, IHousesView
	{
		public ObservableCollection<HouseData> Houses { get; set; }

		public override string Title => "Houses";

		public override void Show()
		{
			base.Show();

			shell.ResetContentPanel(true);
			shell.ShowInContentPanel(this);
		}

		public void ShowHouses(List<HouseData> houses)
		{
			Houses = houses.ToObservableCollection();
			NotifyOfPropertyChange(nameof(Houses));

			// An empty but non-null list opens the add dialog straight away.
			if (houses != null && houses.Count == 0)
			{
				//force add
				Add();
			}
		}

		public void Add()
		{
			shell.ShowInModal(new AddHouseViewModel(HouseAdded));
		}

		private void HouseAdded(HouseData house)
		{
			// Relies on ShowHouses having set Houses first.
			Houses.Add(house);
			SortHouses();
		}

		private void SortHouses()
		{
			Houses = Houses.OrderBy(p => p.Name).ToObservableCollection();
			NotifyOfPropertyChange(nameof(Houses));
		}

		void HouseUpdated(HouseData house)
		{
			// The modal edited this same object in place, so only its position in the list may
			// change.
			SortHouses();
		}

		public void HouseSelected(HouseData house)
		{
			shell.ShowInModal(new UpdateHouseViewModel(house, HouseUpdated));
		}
	}
}
