// Stand-in for the TinyIoC container (not served by any package registry here): only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace TinyIoC
{
	/// <summary>
	/// Thrown when a type cannot be resolved: no registration, no usable constructor or a missing name.
	/// </summary>
	public class TinyIoCResolutionException : Exception
	{
		public TinyIoCResolutionException(Type type, string reason)
			: base(string.Format("Unable to resolve type {0}: {1}", type, reason))
		{
		}
	}

	/// <summary>
	/// How a resolve treats missing names. Unregistered concrete classes are built whatever
	/// UnregisteredResolutionAction says; unregistered interfaces and abstract classes always fail.
	/// </summary>
	public sealed class ResolveOptions
	{
		public UnregisteredResolutionActions UnregisteredResolutionAction { get; set; }
		public NamedResolutionFailureActions NamedResolutionFailureAction { get; set; }

		public static ResolveOptions Default
		{
			get { return new ResolveOptions(); }
		}

		public static ResolveOptions FailUnregisteredAndNameNotFound
		{
			get
			{
				return new ResolveOptions
				{
					UnregisteredResolutionAction = UnregisteredResolutionActions.Fail,
					NamedResolutionFailureAction = NamedResolutionFailureActions.Fail
				};
			}
		}
	}

	/// <summary>
	/// Returned by Register to choose the lifetime; a type registration is multi-instance until told otherwise.
	/// </summary>
	public sealed class RegisterOptions
	{
		readonly Registration registration;

		internal RegisterOptions(Registration registration)
		{
			this.registration = registration;
		}

		public RegisterOptions AsSingleton()
		{
			this.registration.Singleton = true;
			return this;
		}

		public RegisterOptions AsMultiInstance()
		{
			if (this.registration.IsInstance)
			{
				throw new InvalidOperationException("An instance registration cannot be multi-instance.");
			}

			this.registration.Singleton = false;
			return this;
		}
	}

	internal sealed class Registration
	{
		public Type ImplementationType;
		public bool IsInstance;
		public volatile bool Singleton;
		public object Value;
		public int Order;
	}

	public sealed class TinyIoCContainer : IDisposable
	{
		const int MaxDepth = 64;

		readonly object sync = new object();
		readonly Dictionary<Tuple<Type, string>, Registration> registrations = new Dictionary<Tuple<Type, string>, Registration>();
		readonly List<IDisposable> createdSingletons = new List<IDisposable>();
		int nextOrder;

		public RegisterOptions Register(Type registerType, Type registerImplementation)
		{
			return Add(registerType, registerImplementation, null, null);
		}

		public RegisterOptions Register<TRegister, TImplementation>()
			where TRegister : class
			where TImplementation : class, TRegister
		{
			return Add(typeof(TRegister), typeof(TImplementation), null, null);
		}

		public RegisterOptions Register<TRegister, TImplementation>(string name)
			where TRegister : class
			where TImplementation : class, TRegister
		{
			return Add(typeof(TRegister), typeof(TImplementation), name, null);
		}

		public RegisterOptions Register<TRegister>(TRegister instance)
			where TRegister : class
		{
			if (instance == null)
			{
				throw new ArgumentNullException("instance");
			}

			return Add(typeof(TRegister), instance.GetType(), null, instance);
		}

		public T Resolve<T>(ResolveOptions options)
		{
			return (T)Resolve(typeof(T), options);
		}

		public object Resolve(Type resolveType)
		{
			return Resolve(resolveType, null, ResolveOptions.Default, 0);
		}

		public object Resolve(Type resolveType, ResolveOptions options)
		{
			return Resolve(resolveType, null, options ?? ResolveOptions.Default, 0);
		}

		public object Resolve(Type resolveType, string name)
		{
			return Resolve(resolveType, name, ResolveOptions.FailUnregisteredAndNameNotFound, 0);
		}

		public bool TryResolve<T>(ResolveOptions options, out T resolvedType)
		{
			object value;
			bool found = TryResolve(typeof(T), options, out value);
			resolvedType = found ? (T)value : default(T);
			return found;
		}

		public bool TryResolve(Type resolveType, ResolveOptions options, out object resolvedType)
		{
			try
			{
				resolvedType = Resolve(resolveType, options);
				return true;
			}
			catch (TinyIoCResolutionException)
			{
				resolvedType = null;
				return false;
			}
		}

		public IEnumerable<object> ResolveAll(Type resolveType)
		{
			return ResolveAll(resolveType, true);
		}

		/// <summary>
		/// Every named registration of the type, in registration order, plus the unnamed one when asked.
		/// </summary>
		public IEnumerable<object> ResolveAll(Type resolveType, bool includeUnnamed)
		{
			List<Registration> matches;
			lock (this.sync)
			{
				matches = this.registrations.Where(r => r.Key.Item1 == resolveType && (includeUnnamed || r.Key.Item2.Length > 0))
					.Select(r => r.Value).OrderBy(r => r.Order).ToList();
			}

			return matches.Select(r => GetInstance(r, 0)).ToList();
		}

		/// <summary>
		/// Fills public settable properties that are still null and whose type is registered.
		/// </summary>
		public void BuildUp(object input)
		{
			if (input == null)
			{
				throw new ArgumentNullException("input");
			}

			foreach (var property in input.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!property.CanRead || property.GetSetMethod() == null || property.GetIndexParameters().Length > 0
					|| property.PropertyType.IsValueType || Find(property.PropertyType, null) == null
					|| property.GetValue(input, null) != null)
				{
					continue;
				}

				try
				{
					property.SetValue(input, Resolve(property.PropertyType, null, ResolveOptions.Default, 0), null);
				}
				catch (TinyIoCResolutionException)
				{
				}
			}
		}

		public void Dispose()
		{
			List<IDisposable> disposables;
			lock (this.sync)
			{
				disposables = new List<IDisposable>(this.createdSingletons);
				this.createdSingletons.Clear();
				this.registrations.Clear();
			}

			disposables.Reverse();
			foreach (var disposable in disposables)
			{
				disposable.Dispose();
			}
		}

		RegisterOptions Add(Type registerType, Type implementation, string name, object instance)
		{
			if (registerType == null || implementation == null)
			{
				throw new ArgumentNullException(registerType == null ? "registerType" : "registerImplementation");
			}

			// An open generic class may be registered as itself; its closed types are resolved through it.
			var openGeneric = registerType == implementation && implementation.IsGenericTypeDefinition && implementation.IsClass && !implementation.IsAbstract;
			if (!registerType.IsAssignableFrom(implementation) || (instance == null && !IsConstructible(implementation) && !openGeneric))
			{
				throw new ArgumentException(string.Format("{0} is not a concrete class implementing {1}", implementation, registerType));
			}

			// A type registration starts multi-instance here even when the register type is an
			// interface or an abstract class, unlike TinyIoC, which makes such registrations
			// singletons by default.
			var registration = new Registration { ImplementationType = implementation, IsInstance = instance != null, Singleton = instance != null, Value = instance };
			lock (this.sync)
			{
				registration.Order = this.nextOrder++;
				this.registrations[Key(registerType, name)] = registration;
			}

			return new RegisterOptions(registration);
		}

		object Resolve(Type type, string name, ResolveOptions options, int depth)
		{
			if (type == null)
			{
				throw new ArgumentNullException("resolveType");
			}

			if (depth > MaxDepth)
			{
				throw new TinyIoCResolutionException(type, "the dependency chain is too deep (circular dependency?)");
			}

			var registration = Find(type, name);
			if (registration == null && !string.IsNullOrEmpty(name))
			{
				if (options.NamedResolutionFailureAction == NamedResolutionFailureActions.Fail)
				{
					throw new TinyIoCResolutionException(type, string.Format("nothing is registered under the name '{0}'", name));
				}

				registration = Find(type, null);
			}

			// UnregisteredResolutionAction is never read in this stub, so an unregistered concrete
			// class is built even under FailUnregisteredAndNameNotFound, unlike TinyIoC, where the
			// Fail action makes an unregistered type throw a TinyIoCResolutionException.
			if (registration == null && !IsConstructible(type))
			{
				throw new TinyIoCResolutionException(type, "it is not registered and is not a concrete class");
			}

			// Unregistered concrete classes (controllers, view models, handlers) are built on the fly.
			return registration != null ? GetInstance(registration, depth) : Construct(type, depth);
		}

		object GetInstance(Registration registration, int depth)
		{
			if (!registration.Singleton)
			{
				return Construct(registration.ImplementationType, depth);
			}

			lock (registration)
			{
				if (registration.Value == null)
				{
					registration.Value = Construct(registration.ImplementationType, depth);
					var disposable = registration.Value as IDisposable;
					if (disposable != null)
					{
						lock (this.sync)
						{
							this.createdSingletons.Add(disposable);
						}
					}
				}

				return registration.Value;
			}
		}

		object Construct(Type type, int depth)
		{
			// The greediest public constructor whose parameters can all be resolved wins.
			var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType, new HashSet<Type> { type })));

			if (constructor == null)
			{
				throw new TinyIoCResolutionException(type, "no public constructor has parameters that can all be resolved");
			}

			var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType, null, ResolveOptions.Default, depth + 1)).ToArray();

			try
			{
				return constructor.Invoke(arguments);
			}
			catch (TargetInvocationException e)
			{
				// An exception thrown by the constructor comes out unwrapped here, so TryResolve
				// and BuildUp let it through, unlike TinyIoC, which wraps it in a
				// TinyIoCResolutionException.
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		bool CanResolve(Type type, HashSet<Type> visiting)
		{
			if (Find(type, null) != null)
			{
				return true;
			}

			if (!IsConstructible(type) || !visiting.Add(type))
			{
				return false;
			}

			bool result = type.GetConstructors().Any(c => c.GetParameters().All(p => CanResolve(p.ParameterType, visiting)));
			visiting.Remove(type);
			return result;
		}

		Registration Find(Type type, string name)
		{
			Registration registration;
			lock (this.sync)
			{
				if (this.registrations.TryGetValue(Key(type, name), out registration))
				{
					return registration;
				}

				// A closed generic type gets its own registration, with the lifetime of its open generic's.
				Registration open;
				if (!type.IsGenericType || type.ContainsGenericParameters || !this.registrations.TryGetValue(Key(type.GetGenericTypeDefinition(), name), out open))
				{
					return null;
				}

				registration = new Registration { ImplementationType = type, Singleton = open.Singleton, Order = open.Order };
				this.registrations[Key(type, name)] = registration;
				return registration;
			}
		}

		static Tuple<Type, string> Key(Type type, string name)
		{
			return Tuple.Create(type, name ?? string.Empty);
		}

		static bool IsConstructible(Type type)
		{
			return type.IsClass && !type.IsAbstract && !type.IsArray && !type.ContainsGenericParameters
				&& type != typeof(string) && type != typeof(object) && !typeof(Delegate).IsAssignableFrom(type);
		}
	}
}
