/*
 * Owns a lazily created view. The first read of View builds the view through GetView, runs the
 * create hooks and watches for the view to close. A close, or a call to ReleaseView, tears the
 * view down through the destroy hooks.
 */
using System;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.UI
{
	public abstract class Controller<TView> : ControllerBase
		where TView : class, IView
	{
		private TView view;
		private bool viewReleased;
		
		public TView View 
		{
			get {
				// After a release, the next View read calls HandleViewReleased, which throws by
				// default. An override that returns normally lets the flag clear and a new view be
				// created.
				if (viewReleased) {
					HandleViewReleased ();
					viewReleased = false;
				}
				
				if (view == null)
				{
					BeforeViewCreate();
					view = GetView<TView>();
					view.DidClose += HandleDidClose;
					AfterViewCreate();
				}
				
				return view;
			}
		}
		
		protected virtual void HandleViewReleased()
		{
			throw new ControllerException("Attempting to access View that has been released.");
		}

		protected bool IsViewAssigned
		{
			get {
				return view != null;
			}
		}

		void HandleDidClose(object sender, EventArgs e)
		{
			ReleaseView();
		}
		
		protected virtual void ReleaseView()
		{
			if (view != null)
			{
				BeforeViewDestroy ();
				view.DidClose -= HandleDidClose;
				view = null;
				AfterViewDestroy();
			}
			
			viewReleased = true;
		}
		
		protected virtual void BeforeViewCreate()
		{
		}
		
		protected virtual void BeforeViewDestroy() 
		{
		}
		
		protected virtual void AfterViewCreate()
		{
		}
		
		protected virtual void AfterViewDestroy()
		{
		}
	}
}
