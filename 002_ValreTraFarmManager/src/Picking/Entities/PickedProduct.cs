/*
 * Holds a product's picking state for display: a picked flag, a record-mode pair, crate and unit
 * counts, and the per-device quantities. SetListener routes change callbacks from every entry in
 * Quantities to one listener, pairing this product with the device entry that changed, and Clear
 * detaches them all. Quantities must be assigned before either method is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Entities
{
	public class PickedProduct : INotifyPropertyChanged
	{
		private Action<Tuple<PickedProduct, PickedDeviceProduct>> listener;

		private bool isPicked;
		/// <summary>
		/// Starts true so that the pair begins opposite to isRecordMode.
		/// </summary>
		private bool isNotRecordMode = true;
		private bool isRecordMode;
		private int crateCount;
		private int unitCount;

		public ProductData Product { get; set; }
		public List<PickedDeviceProduct> Quantities { get; set; }
		public PickedDeviceProduct ThisDeviceQuantity { get; set; }

		public bool IsPicked
		{
			get { return isPicked; }
			set
			{
				if (value.Equals(isPicked))
				{
					return;
				}

				isPicked = value;
				OnPropertyChanged();
			}
		}

		public bool IsRecordMode
		{
			get { return isRecordMode; }
			set
			{
				if (value.Equals(isRecordMode))
				{
					return;
				}

				isRecordMode = value;
				OnPropertyChanged();
				// IsRecordMode and IsNotRecordMode set each other; the equality check in each
				// setter ends the exchange after one round, so the two always stay opposite.
				IsNotRecordMode = !IsRecordMode;
			}
		}

		public bool IsNotRecordMode
		{
			get { return isNotRecordMode; }
			set
			{
				if (value.Equals(isNotRecordMode))
				{
					return;
				}

				isNotRecordMode = value;
				OnPropertyChanged();
				IsRecordMode = !IsNotRecordMode;
			}
		}

		public int CrateCount
		{
			get { return crateCount; }
			set
			{
				if (value == crateCount)
				{
					return;
				}

				crateCount = value;
				OnPropertyChanged();
			}
		}

		public int UnitCount
		{
			get { return unitCount; }
			set
			{
				if (value == unitCount)
				{
					return;
				}

				unitCount = value;
				OnPropertyChanged();
			}
		}

		public void SetListener(Action<Tuple<PickedProduct, PickedDeviceProduct>> listener)
		{
			this.listener = listener;
			// Only the entries present now are wired up; entries added later get no listener until
			// SetListener runs again.
			foreach (var q in Quantities)
			{
				q.SetListener(Changed);
			}
		}

		private void Changed(PickedDeviceProduct p)
		{
			// Copies the field first so that a concurrent Clear cannot null it between the check
			// and the call.
			var l = listener;
			if (l != null)
			{
				l(new Tuple<PickedProduct, PickedDeviceProduct>(this, p));
			}
		}

		public void Clear()
		{
			listener = null;
			foreach (var q in Quantities)
			{
				q.SetListener(null);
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
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
	}
}
