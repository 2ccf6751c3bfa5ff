using System.ComponentModel;
using System.Runtime.CompilerServices;
using ValreTra.FarmManager.Houses.Data;

namespace ValreTra.FarmManager.Picking.Entities
{
	/// <summary>
	/// Wraps a house with a selection flag for binding. Only a real change of IsPicked raises
	/// PropertyChanged.
	/// </summary>
	public class PickedHouse : INotifyPropertyChanged
	{
		private bool isPicked;

		public HouseData House { get; set; }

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
			// The handler is copied so that a subscriber removed between the check and the call
			// cannot cause a null invocation.
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
	}
}
