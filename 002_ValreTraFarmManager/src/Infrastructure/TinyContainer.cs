/*
 * Adapts a TinyIoC container to the application's IContainer interface. Lifestyle values become
 * TinyIoC registration options, and resolution uses options that refuse unregistered types.
 * Building an instance also gives ServiceLocator a provider that wraps this container, and the
 * wrapped TinyIoC container stays exposed for direct use.
 */
using System;
using System.Collections.Generic;
using TinyIoC;

namespace ValreTra.FarmManager.Infrastructure
{
	public class TinyContainer : IContainer
	{
		public TinyIoCContainer Container { get; private set; }

		public TinyContainer() : this(new TinyIoCContainer())
		{
		}

		TinyContainer(TinyIoCContainer container)
		{
			if (container == null)
			{
				throw new ArgumentNullException("container");
			}
			
			this.Container = container;
			// Each time the provider is invoked it builds a new TinyServiceLocator, and each one
			// wraps the same container.
			ServiceLocator.SetLocatorProvider(() => new TinyServiceLocator(this.Container));
		}

		public void Register(Type componentType, Type implementationType, Lifestyle lifestyle)
		{
			// Singleton maps to one shared instance and Transient to a new instance per resolve;
			// any other Lifestyle value matches no case and registers nothing.
			switch (lifestyle)
			{
				case Lifestyle.Singleton:
					this.Container.Register(componentType, implementationType).AsSingleton();
					break;

				case Lifestyle.Transient:
					this.Container.Register(componentType, implementationType).AsMultiInstance();
					break;
			}
		}

		public void Register(Type componentType, Lifestyle lifestyle)
		{
			Register(componentType, componentType, lifestyle);
		}

		public void Register<TComponent>(Lifestyle lifestyle)
			where TComponent : class
		{
			Register<TComponent, TComponent>(lifestyle);
		}
		
		/// <summary>
		/// Stores the registration under the given name, which the keyed Resolve(Type, string)
		/// looks up.
		/// </summary>
		public void Register<TComponent, TImplementation>(Lifestyle lifestyle, string key)
			where TComponent : class
			where TImplementation : class, TComponent
		{
			switch (lifestyle)
			{
			case Lifestyle.Singleton:
				this.Container.Register<TComponent, TImplementation>(key).AsSingleton();
				break;
				
			case Lifestyle.Transient:
				this.Container.Register<TComponent, TImplementation>(key).AsMultiInstance();
				break;
			}
		}

		public void Register<TComponent, TImplementation>(Lifestyle lifestyle)
			where TComponent : class
			where TImplementation : class, TComponent
		{
			switch (lifestyle)
			{
				case Lifestyle.Singleton:
					this.Container.Register<TComponent, TImplementation>().AsSingleton();
					break;

				case Lifestyle.Transient:
					this.Container.Register<TComponent, TImplementation>().AsMultiInstance();
					break;
			}
		}
		
		public void RegisterInstance<TComponent>(TComponent instance)
			where TComponent : class
		{
			// The supplied instance is handed back for later resolves of TComponent.
			this.Container.Register<TComponent>(instance);
		}

		public TComponent Resolve<TComponent>()
			where TComponent : class
		{
			// FailUnregisteredAndNameNotFound makes a type with no registration throw, so TinyIoC
			// does not construct it on the fly.
			return this.Container.Resolve<TComponent>(ResolveOptions.FailUnregisteredAndNameNotFound);
		}
		
		public object Resolve(Type componentType)
		{
			return this.Container.Resolve(componentType, ResolveOptions.FailUnregisteredAndNameNotFound);
		}

		public TComponent TryResolve<TComponent>()
			where TComponent : class
		{
			// Returns null when TinyIoC reports that TComponent cannot be resolved.
			TComponent o = null;
			
			this.Container.TryResolve<TComponent>(ResolveOptions.FailUnregisteredAndNameNotFound, out o);
			
			return o;
		}

		public object TryResolve(Type componentType)
		{
			object o = null;
			
			this.Container.TryResolve(componentType, ResolveOptions.FailUnregisteredAndNameNotFound, out o);
			
			return o;
		}
		
		public void BuildUp(object instance)
		{
			this.Container.BuildUp(instance);
		}
		
		public IEnumerable<object> ResolveAll(Type componentType)
		{
			return this.Container.ResolveAll(componentType);
		}
		
		public object Resolve(Type componentType, string key)
		{
			// Unlike the other Resolve overloads, this one passes no ResolveOptions, so TinyIoC's
			// defaults apply to the named lookup.
			return this.Container.Resolve(componentType, key);
		}
		
		public void Dispose()
		{
			if (this.Container == null) {
				return;
			}
			
			this.Container.Dispose();
		}
	}
}
