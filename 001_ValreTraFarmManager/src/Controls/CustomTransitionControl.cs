using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ValreTra.FarmManager.Controls
{
	/// <summary>
	/// Content control which raises an event whenever its content changes
	/// </summary>
	public class CustomTransitionControl : ContentControl
	{
		public CustomTransitionControl()
		{
		}

		/// <summary>
		/// The empty default handler lets the event be raised without a null check.
		/// </summary>
		public event EventHandler ContentChanged = (a, b) => { }; // force creation of event with no content

		protected override void OnContentChanged(object oldContent, object newContent)
		{
			base.OnContentChanged(oldContent, newContent);

			// Raised after the base class has processed the new content.
			ContentChanged(this, EventArgs.Empty);
		}
	}
}
