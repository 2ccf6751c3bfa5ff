/*
 * Controller base that refreshes when a sync finishes or fails. It subscribes to both sync events
 * on the UI thread when its view is created and unsubscribes before the view is destroyed. Either
 * event calls the overridable Refresh.
 */
using System;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.UI
{
	public abstract class AutoRefreshController<TView> : Controller<TView>
		where TView : class, IView
	{
		protected readonly IEventAggregator eventAggregator;
		
		public AutoRefreshController (IEventAggregator eventAggregator)
		{
			if (eventAggregator == null) {
				throw new ArgumentNullException ("eventAggregator");
			}
			
			this.eventAggregator = eventAggregator;
		}

		protected override void AfterViewCreate()
		{
			base.AfterViewCreate();
			eventAggregator.Subscribe<SyncEnd>(HandleSyncEnd, ThreadOption.UIThread);
			eventAggregator.Subscribe<SyncError>(HandleSyncError, ThreadOption.UIThread);
		}

		protected override void BeforeViewDestroy()
		{
			base.BeforeViewDestroy();
			eventAggregator.Unsubscribe<SyncEnd>(HandleSyncEnd);
			eventAggregator.Unsubscribe<SyncError>(HandleSyncError);
		}
		
		private void HandleSyncEnd(SyncEnd e)
		{
			Refresh();
		}
		
		private void HandleSyncError(SyncError e)
		{
			Refresh();
		}
		
		/// <summary>
		/// Empty by default, so nothing happens on sync unless a subclass overrides it.
		/// </summary>
		protected virtual void Refresh()
		{
		}
	}
}
