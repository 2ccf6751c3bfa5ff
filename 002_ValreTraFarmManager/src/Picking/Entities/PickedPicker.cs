using System.ComponentModel;
using System.Runtime.CompilerServices;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Entities
{
	/// <summary>
	/// Wraps a picker with a selection flag for binding. Setting IsPicked to its current value
	/// raises no event.
	/// </summary>
	public class PickedPicker : INotifyPropertyChanged
	{
		private bool isPicked;

		public PickerData Picker { get; set; }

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
			// The handler is copied so that an unsubscribe between the check and the call cannot
			// leave a null delegate to invoke.
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
	}
}
