/*
 * Base for route handlers that invoke a named public method by reflection and fill its parameters
 * from the route's string parameters. Subclasses may claim parameters through
 * HandleParameterMatch. The remaining parameters are matched by name and converted from string,
 * and unsupported types or bad formats are reported as RoutingException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

namespace ValreTra.FarmManager.UI
{
	public abstract class RouteHandler : IRouteHandler
	{
		public abstract object Execute(Dictionary<string, string> parameters);
		
		protected object ExecuteAction(object o, string actionName, Dictionary<string, string> parameters)
		{
			// A null or empty action name invokes nothing and returns null.
			if (string.IsNullOrEmpty(actionName)) {
				return null;
			}
			
			// GetMethod finds public methods by exact name and throws AmbiguousMatchException when
			// the name is overloaded.
			MethodInfo methodInfo = o.GetType().GetMethod(actionName);
			
			if (methodInfo == null) {
				throw new Exception(actionName);
			}
			
			ParameterInfo[] methodParams = methodInfo.GetParameters();
			object[] args = new object[methodParams.Length];
			
			foreach (ParameterInfo methodParam in methodParams)
			{
				if (HandleParameterMatch(methodParams, methodParam, parameters, args)) {
					continue;
				}
				
				// The lookup is case-sensitive. A parameter with no entry, or with a null value,
				// keeps a null argument, which Invoke passes as the type's default for value
				// types; for example a missing int becomes 0.
				KeyValuePair<string, string> kv = parameters.FirstOrDefault(kvp => string.Equals(kvp.Key, methodParam.Name));
				
				if (kv.Value != null && kv.Key.Equals(methodParam.Name, StringComparison.OrdinalIgnoreCase))
				{
					try
					{
						if (methodParam.ParameterType == typeof(string))
						{
							args[methodParam.Position] = kv.Value;
						}
						else if (methodParam.ParameterType == typeof(int))
						{
							// Numbers and dates are parsed with the current culture. An int
							// overflow raises OverflowException, which the FormatException handler
							// below does not catch.
							args[methodParam.Position] = int.Parse(kv.Value);
						}
						else if (methodParam.ParameterType == typeof(DateTime))
						{
							args[methodParam.Position] = DateTime.Parse(kv.Value);
						}
						else if (methodParam.ParameterType == typeof(Guid))
						{
							args[methodParam.Position] = Guid.Parse(kv.Value);
						}
						else if (methodParam.ParameterType == typeof(bool))
						{
							args[methodParam.Position] = bool.Parse(kv.Value);
						}
						else if (methodParam.ParameterType == typeof(double))
						{
							args[methodParam.Position] = double.Parse(kv.Value);
						}
						else
						{
							throw new RoutingException(string.Format("Unable to call method {0}.{1} Routing can not handle parameter {2} of type {3}", 
							                                         o.GetType().Name, methodInfo.Name, methodParam.Name, methodParam.ParameterType));
						}
					}
					catch (FormatException ex)
					{
						throw new RoutingException(string.Format("Unable to convert parameter {0}: {1} to type {2} for method {3}.{4}",
						                                         methodParam.Name, kv.Value, methodParam.ParameterType, o.GetType().Name, methodInfo.Name), ex);
					}
				}
			}

			return methodInfo.Invoke(o, args);
		}
		
		protected virtual bool HandleParameterMatch(ParameterInfo[] allMethodParams, ParameterInfo methodParam, Dictionary<string, string> parameters, object[] args)
		{
			return false;
		}
	}
}
