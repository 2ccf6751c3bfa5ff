using System;
using System.Collections.Generic;
using System.Linq;

namespace ValreTra.FarmManager.Infrastructure
{
	/// <summary>
	/// The current service locator, as the container sets it up.
	/// </summary>
	public static class ServiceLocator
	{
		private static ServiceLocatorProvider currentProvider;

		public static IServiceLocator Current => currentProvider();

		public static void SetLocatorProvider(ServiceLocatorProvider newProvider)
		{
			currentProvider = newProvider;
		}
	}

	/// <summary>
	/// Routes every IServiceLocator member to the two methods a container implements.
	/// </summary>
	public abstract class ServiceLocatorImplBase : IServiceLocator
	{
		public object GetService(Type serviceType) => GetInstance(serviceType, null);

		public object GetInstance(Type serviceType) => GetInstance(serviceType, null);

		public object GetInstance(Type serviceType, string key) => DoGetInstance(serviceType, key);

		public IEnumerable<object> GetAllInstances(Type serviceType) => DoGetAllInstances(serviceType);

		public TService GetInstance<TService>() => (TService)GetInstance(typeof(TService), null);

		public TService GetInstance<TService>(string key) => (TService)GetInstance(typeof(TService), key);

		public IEnumerable<TService> GetAllInstances<TService>() => GetAllInstances(typeof(TService)).Cast<TService>();

		protected abstract object DoGetInstance(Type serviceType, string key);

		protected abstract IEnumerable<object> DoGetAllInstances(Type serviceType);
	}
}
