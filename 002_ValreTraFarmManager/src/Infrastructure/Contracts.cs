/*
 * Declares the contracts for dependency injection, logging and service lookup, with no
 * implementations here. IContainer registers a component type against an implementation type, a
 * keyed implementation or a ready instance under a Lifestyle, then resolves by type, by type and
 * key, or all registrations of a type. IServiceLocator is a read-only counterpart that also
 * extends System.IServiceProvider. ServiceLocatorProvider is a delegate that hands out a locator
 * when called.
 */
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Infrastructure
{
	public interface IContainer
	{
		void BuildUp(object instance);
		void Register(Type componentType, Type implementationType, Lifestyle lifeStyle);
		void Register(Type componentType, Lifestyle lifeStyle);
		void Register<TComponent>(Lifestyle lifestyle)
			where TComponent : class;
		/// <summary>
		/// The constraint means TImplementation must be a reference type assignable to TComponent,
		/// so a mismatched pair fails at compile time rather than at resolve time.
		/// </summary>
		void Register<TComponent, TImplementation>(Lifestyle lifestyle, string key)
			where TComponent : class
			where TImplementation : class, TComponent;
		void Register<TComponent, TImplementation>(Lifestyle lifestyle)
			where TComponent : class
			where TImplementation : class, TComponent;
		void RegisterInstance<TComponent>(TComponent instance)
			where TComponent : class;
		TComponent Resolve<TComponent>()
			where TComponent : class;
		object Resolve(Type componentType);
		TComponent TryResolve<TComponent>()
			where TComponent : class;
		object TryResolve(Type componentType);
		IEnumerable<object> ResolveAll(Type componentType);
		object Resolve(Type componentType, string key);
	}

	public interface ILog
	{
		void Info(string format, params object[] args);
		void Warn(string format, params object[] args);
		void Error(Exception exception, IDictionary<string, string> properties = null);
		void Error(Exception exception, string format, params object[] args);
	}

	public interface IServiceLocator : System.IServiceProvider
	{
		object GetInstance(Type serviceType);
		object GetInstance(Type serviceType, string key);
		IEnumerable<object> GetAllInstances(Type serviceType);
		TService GetInstance<TService>();
		TService GetInstance<TService>(string key);
		IEnumerable<TService> GetAllInstances<TService>();
	}

	public delegate IServiceLocator ServiceLocatorProvider();
	/// <summary>
	/// Singleton and Transient are the only lifestyles a registration can request.
	/// </summary>
	public enum Lifestyle
	{
		Singleton,
		Transient
	}
}
