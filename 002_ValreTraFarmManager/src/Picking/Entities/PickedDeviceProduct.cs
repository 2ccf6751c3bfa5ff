/*
 * Tracks one product's quantity on one device and keeps it in step with a split into whole crates
 * and loose units based on the product's crate size. Setting Quantity recomputes both counts,
 * raises change events and calls the listener. Setting CrateCount or UnitCount recomputes the
 * quantity and calls the listener, but raises no change events. Product must be set before any of
 * these setters run.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Entities
{
	public class PickedDeviceProduct : INotifyPropertyChanged
	{
		private int quantity;
		private int crateCount;
		private int unitCount;

		public string DeviceName { get; set; }
		public Guid DeviceGuid { get; set; }
		public Guid Guid { get; set; }
		public ProductData Product { get; set; }

		private Action<PickedDeviceProduct> listener;
		/// <summary>
		/// Only one listener is held; a new call replaces it and passing null detaches it.
		/// </summary>
		public void SetListener(Action<PickedDeviceProduct> listener)
		{
			this.listener = listener;
		}

		public int? Quantity
		{
			get { return quantity; }
			set
			{
				if (value != quantity)
				{
					quantity = value ?? 0;
					// With crates of 12, a quantity of 30 gives 2 crates and 6 units; without a
					// usable crate size, everything counts as units.
					crateCount = Product.HasCrate && Product.CrateQuantity.GetValueOrDefault(0) > 0 ? Quantity.GetValueOrDefault() / Product.CrateQuantity.GetValueOrDefault(0) : 0;
					unitCount = Quantity.GetValueOrDefault(0) - (Product.CrateQuantity.GetValueOrDefault(0) * CrateCount);
					OnPropertyChanged("Quantity");
					OnPropertyChanged("CrateCount");
					OnPropertyChanged("UnitCount");
					Notify();
				}
			}
		}

		private void Notify()
		{
			if (listener != null)
			{
				listener(this);
			}
		}

		public int CrateCount
		{
			get { return crateCount; }
			set
			{
				crateCount = value;
				SetQuantity();
			}
		}

		private void SetQuantity()
		{
			quantity = (crateCount * Product.CrateQuantity.GetValueOrDefault(0)) + unitCount;
			Notify();
		}
		
		public int? UnitCount
		{
			get { return unitCount; }
			set
			{
				unitCount = (value ?? 0);
				SetQuantity();
			}
		}

		#region INotifyPropertyChanged Members

		/// <summary>
		/// Occurs when a property is changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Called when a property is changed.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
	}
}
