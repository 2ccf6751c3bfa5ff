/*
 * Drives a modal dialog for entering a picked quantity of one product for a picker, counted in
 * crates and loose units. Show or ShowForUpdate loads the product and opens the dialog. The crate
 * and unit setters recompute the total, which enables CanAdd. Add then writes that total into the
 * product's ThisDeviceQuantity before Close drops the product and closes the modal.
 */
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.UI;
using System;

namespace ValreTra.FarmManager.Picking.Views
{
	public class AddPickedQuantityViewModel : ModalViewModelBase
	{
		private PickedProduct product;
		private int quantity;
		private int unitCount;
		private int crateCount;
		private int crateSize;
		private bool hasCrates;
		private bool hasNoCrates = true;
		private bool isUpdate;
		private string actionTitle;
		private string actionText;

		public void Show(PickedProduct product, string picker)
		{
			this.product = product;
			// The crate size is 0 when the product has no crates or no crate quantity, and
			// HasCrates then turns the crate entry off through HasNoCrates.
			CrateSize = product.Product.HasCrate ? product.Product.CrateQuantity.GetValueOrDefault(0) : 0;
			HasCrates = CrateSize > 0;
			Picker = picker;
			Product = product.Product.Name;
			IsUpdate = false;
			ActionTitle = Locale.Current.GetText("PICKING_NEW_ENTRY");
			ActionText = Locale.Current.GetText("ADD");
			shell.ShowInModal(this, true);
		}

		public void ShowForUpdate(PickedProduct product, string picker)
		{
			// Show opens the dialog first; the counts set afterward go through their setters, so
			// the total and CanAdd are recomputed from the stored entry.
			Show(product, picker);
			UnitCount = product.ThisDeviceQuantity.UnitCount.GetValueOrDefault();
			CrateCount = product.ThisDeviceQuantity.CrateCount;
			IsUpdate = true;
			ActionTitle = Locale.Current.GetText("PICKING_UPDATE_ENTRY");
			ActionText = Locale.Current.GetText("UPDATE");
		}

		public bool IsUpdate
		{
			get { return isUpdate; }
			set
			{
				if (value.Equals(isUpdate)) return;
				isUpdate = value;
				NotifyOfPropertyChange(()=> IsUpdate);
			}
		}

		public string ActionText
		{
			get { return actionText; }
			set
			{
				if (value == actionText) return;
				actionText = value;
				NotifyOfPropertyChange(() => ActionText);
			}
		}

		public string ActionTitle
		{
			get { return actionTitle; }
			set
			{
				if (value == actionTitle) return;
				actionTitle = value;
				NotifyOfPropertyChange(() => ActionTitle);
			}
		}

		public string Picker
		{
			get;
			set;
		}

		public string Product
		{
			get;
			set;
		}

		public int CrateSize
		{
			get
			{
				return crateSize;
			}
			set
			{
				if (value == crateSize) return;
				crateSize = value;
				NotifyOfPropertyChange(() => CrateSize);
			}
		}

		public int CrateCount
		{
			get
			{
				return crateCount;
			}
			set
			{
				if (value == crateCount) return;
				crateCount = value;
				NotifyOfPropertyChange(() => CrateCount);
				SetQuantity();
			}
		}		
		
		public int UnitCount
		{
			get
			{
				return unitCount;
			}
			set
			{
				if (value == unitCount) return;
				unitCount = value;
				NotifyOfPropertyChange(() => UnitCount);
				SetQuantity();
			}
		}

		private void SetQuantity()
		{
			// For example, 3 crates of 12 plus 5 units gives 41; with a crate size of 0, only the
			// units count.
			quantity = crateCount * CrateSize + unitCount;
			NotifyOfPropertyChange(() => CanAdd);
		}

		public bool HasCrates
		{
			get { return hasCrates; }
			set
			{
				if (value.Equals(hasCrates)) return;
				hasCrates = value;
				NotifyOfPropertyChange(() => HasCrates);
				// Keeps HasNoCrates the exact inverse; its initial true matches hasCrates starting
				// false.
				HasNoCrates = !HasCrates;
			}
		}

		public bool HasNoCrates
		{
			get { return hasNoCrates; }
			set
			{
				if (value.Equals(hasNoCrates)) return;
				hasNoCrates = value;
				NotifyOfPropertyChange(() => HasNoCrates);
			}
		}

		public void Close()
		{
			// Clearing the product makes any later Add do nothing but close.
			product = null;
			shell.CloseModalView(true);
		}

		public bool CanAdd { get { return quantity > 0; } set { } }

		public void Add()
		{
			if (product != null)
			{
				var tq = product;
				// An update replaces this device's quantity and a new entry adds to it: with an
				// existing 10 and a total of 41, adding gives 51 and updating gives 41.
				if (IsUpdate)
				{
					tq.ThisDeviceQuantity.Quantity = quantity;
				}
				else
				{
					tq.ThisDeviceQuantity.Quantity += quantity;
				}			
			}			
			Close();
		}
	}
}
