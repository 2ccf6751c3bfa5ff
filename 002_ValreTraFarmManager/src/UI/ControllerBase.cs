/*
 * Looks views up through the view factory obtained from ServiceLocator. By default the view is
 * chosen from the controller's ToString, which for a class that does not override it is the full
 * type name.
 */
using ValreTra.FarmManager.Infrastructure;

namespace ValreTra.FarmManager.UI
{
	public abstract class ControllerBase : IController
	{
		protected TView ResolveView<TView>()
			where TView : class, IView
		{
			return ServiceLocator.Current.GetInstance<IViewFactory>().GetView(typeof(TView)) as TView;
		}

		protected virtual TView GetView<TView>() where TView : class, IView
		{
			return this.GetView<TView>(ToString());
		}
		
		protected TView GetView<TView>(string controllerName) where TView : class, IView
		{
			return ServiceLocator.Current.GetInstance<IViewFactory>().GetViewForController(controllerName) as TView;
		}
	}
}
