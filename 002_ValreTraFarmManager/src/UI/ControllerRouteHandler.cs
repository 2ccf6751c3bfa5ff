/*
 * Route handler that creates a controller from the route parameters and runs the action they name.
 * It returns the controller itself rather than the action's result.
 */
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.UI
{
	public class ControllerRouteHandler : RouteHandler
	{
		private IControllerFactory factory;
		
		public ControllerRouteHandler (IControllerFactory factory)
		{
			if (factory == null) {
				throw new ArgumentNullException("factory");
			}
			
			this.factory = factory;
		}
		
		public override object Execute(Dictionary<string, string> parameters)
		{
			IController controller = factory.Create(parameters);
			this.ExecuteAction(controller, parameters["action"], parameters);
			return controller;
		}
	}
}
