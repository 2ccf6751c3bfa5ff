/*
 * Builds controller type names from route parameters; for example base "App", module "Fields" and
 * controller "Crop" give "App.Fields.Controllers.CropController". A missing module or controller
 * key throws KeyNotFoundException.
 */
using System.Collections.Generic;

namespace ValreTra.FarmManager.UI
{
	public class ControllerFactory : TypeFactory<IController>, IControllerFactory
	{
		public ControllerFactory(string namespaceBase)
			: base(namespaceBase)
		{	
		}
		
		protected override string BuildTypeName(Dictionary<string, string> parameters)
		{
			string module = parameters["module"];
			string controller = parameters["controller"];
			
			return string.Format("{0}.{1}.Controllers.{2}Controller", namespaceBase, module, controller);
		}
	}
}
