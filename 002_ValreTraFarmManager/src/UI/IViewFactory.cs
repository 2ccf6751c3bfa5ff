/*
 * Gets an IView by controller name or by view Type.
 */
using System;

namespace ValreTra.FarmManager.UI
{
    public interface IViewFactory
    {        
        IView GetViewForController(string controllerName);
        IView GetView(Type viewType);
    }
}
