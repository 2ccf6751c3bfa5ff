/*
 * Implements the service-locator base over a TinyIoC container. It resolves by name when a key is
 * given and resolves the unnamed registration otherwise.
 */
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Infrastructure
{
	public class TinyServiceLocator : ServiceLocatorImplBase
	{	
		TinyIoC.TinyIoCContainer Container { get; set; }

		public TinyServiceLocator(TinyIoC.TinyIoCContainer container)
		{
			if (container == null)
			{
				throw new ArgumentNullException("container");
			}

			Container = container;
		}
        
		protected override object DoGetInstance(Type serviceType, string key)
		{
			if (key == null)
				return Container.Resolve(serviceType);

			return Container.Resolve(serviceType, key);
		}

		protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
		{
			// The true argument includes the unnamed registration along with the named ones.
			return Container.ResolveAll(serviceType, true);
		}
	}
}
