/*
 * Finds views by naming convention and resolves them through the container. A controller name is
 * mapped to a view interface name. An interface with no registration is mapped to a concrete type
 * name, registered as transient and resolved, so later requests go through that registration.
 */
using System;
using System.Linq;
using System.Reflection;
using ValreTra.FarmManager.Infrastructure;

namespace ValreTra.FarmManager.UI
{
	public class ViewFactory : IViewFactory
	{
		private readonly IContainer container;

		public ViewFactory(IContainer container)
		{
			if (container == null)
			{
				throw new ArgumentNullException("container");
			}
			
			this.container = container;
		}
		
		public Assembly InterfaceAssembly { get; set; }
		public Assembly ViewAssembly { get; set; }

		private string DeriveViewName(string controllerName)
		{
			string[] parts = controllerName.Split('.');
			parts[parts.Length-1] = "I" + parts[parts.Length-1].Replace("Controller", "View");
			
			for (int i=parts.Length-1;i>=0;i--)
			{
				if (parts[i] == "Controllers")
				{
					parts[i] = "Views";
					break;
				}
			}
			
			string interfaceTypeName = string.Join(".", parts);
			
			return InterfaceAssembly == null ? interfaceTypeName : string.Format("{1}, {0}", InterfaceAssembly.FullName, interfaceTypeName);
		}
		
		protected virtual string DeriveTypeName(string interfaceName)
		{
			var parts = interfaceName.Split(',')[0].Split('.');
			parts = ModifyTypeNameParts(parts);
			
			string typeName = string.Join(".", parts);
			
			return ViewAssembly == null ? typeName : string.Format("{1}, {0}", ViewAssembly.FullName, typeName);
		}

		protected virtual string[] ModifyTypeNameParts(string[] typeNameParts)
		{
			// Drops the first character, so "ICropView" becomes "CropView".
			typeNameParts[typeNameParts.Length-1] = typeNameParts[typeNameParts.Length-1].Substring(1);
			
			return typeNameParts;
		}
		
		public IView GetViewForController(string controllerName)
		{
			Type type = Type.GetType(DeriveViewName(controllerName), true);
			return GetView(type);
		}
		
		public IView GetView(Type viewInterfaceType)
		{
			// GetInterfaces does not list the type itself, so passing typeof(IView) directly fails
			// this check.
			Type t = viewInterfaceType.GetInterfaces().FirstOrDefault(i => i == typeof(IView));
			
			if (t == null) {
				throw new ViewFactoryException(string.Format("View interface {0} does not implement {1}", viewInterfaceType, typeof(IView)));
			}
			
			var view = container.TryResolve(viewInterfaceType) as IView;
			
			if (view != null) {
				return view;
			}
			
			// Type.GetType with true throws if the derived name cannot be loaded.
			Type type = Type.GetType (DeriveTypeName (viewInterfaceType.ToString ()), true);
			container.Register(viewInterfaceType, type, Lifestyle.Transient);
			
			return container.Resolve(viewInterfaceType) as IView;
		}
	}
}
