/*
 * Keeps one locked list of subscriptions, each keyed either by a payload type or by an event name.
 * On publish it hands the payload to every matching subscriber whose filter accepts it. Typed and
 * named subscriptions share the list and the Publish path and are told apart only by key equality.
 * Delivery runs inline, through the dispatcher facade for the UI thread, or on a pool task.
 * ClearAllPublishers bumps a counter so that background deliveries published before the call are
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ValreTra.FarmManager.Infrastructure.Events
{
	/// <summary>
	/// Delivers events to the subscribers of their type or name, on the thread each one asked for.
	/// </summary>
	public class EventAggregator : IEventAggregator
	{
		/// <summary>
		/// Read and written only under its own lock. Publish copies the matches out so handlers run
		/// without the lock held.
		/// </summary>
		private readonly List<Subscription> subscriptions = new List<Subscription>();
		/// <summary>
		/// A generation count. Publish records it, and a background delivery runs only if the count
		/// has not changed since.
		/// </summary>
		private int publishers;

		public void Subscribe<T>(Action<T> action) => Subscribe(action, ThreadOption.PublisherThread, null);

		public void Subscribe<T>(Action<T> action, Predicate<T> filter) => Subscribe(action, ThreadOption.PublisherThread, filter);

		public void Subscribe<T>(Action<T> action, ThreadOption threadOption) => Subscribe(action, threadOption, null);

		public void Subscribe<T>(Action<T> action, ThreadOption threadOption, Predicate<T> filter)
		{
			// The typed filter is wrapped to take object so every subscription has one shape. The
			// cast holds because only payloads published under typeof(T) reach this filter.
			Add(new Subscription(typeof(T), action, threadOption, filter == null ? (Predicate<object>)null : p => filter((T)p)));
		}

		public void Subscribe(string name, Action<NamedEvent> action) => Subscribe(name, action, ThreadOption.PublisherThread, null);

		public void Subscribe(string name, Action<NamedEvent> action, Predicate<NamedEvent> filter) => Subscribe(name, action, ThreadOption.PublisherThread, filter);

		public void Subscribe(string name, Action<NamedEvent> action, ThreadOption threadOption) => Subscribe(name, action, threadOption, null);

		public void Subscribe(string name, Action<NamedEvent> action, ThreadOption threadOption, Predicate<NamedEvent> filter)
		{
			Add(new Subscription(name, action, threadOption, filter == null ? (Predicate<object>)null : p => filter((NamedEvent)p)));
		}

		public void Publish<T>(T payload) => Publish(typeof(T), payload);

		public void Publish(string name) => Publish(name, null);

		/// <summary>
		/// A null data dictionary becomes an empty one in NamedEvent, so named subscribers can read
		/// Data without checking for null.
		/// </summary>
		public void Publish(string name, IDictionary<string, object> data) => Publish(name, new NamedEvent(name, data));

		public void Unsubscribe<T>(Action<T> action)
		{
			// Removes only typed subscriptions whose delegate equals the one given. Named
			// subscriptions are never removed here.
			lock (subscriptions)
				subscriptions.RemoveAll(s => Equals(s.Key, typeof(T)) && s.Action.Equals(action));
		}

		public void ClearAllPublishers()
		{
			lock (subscriptions)
				publishers++;
		}

		private void Add(Subscription subscription)
		{
			lock (subscriptions)
				subscriptions.Add(subscription);
		}

		private void Publish(object key, object payload)
		{
			Subscription[] matching;
			int publisher;
			lock (subscriptions)
			{
				// A Type key is compared by identity and a name key by ordinal string value, so a
				// subscriber to a base type does not receive payloads published as a derived type.
				matching = subscriptions.Where(s => Equals(s.Key, key)).ToArray();
				publisher = publishers;
			}

			// Filters run on the publisher's thread, before the thread choice, even for UI and
			// background deliveries.
			foreach (var subscription in matching.Where(s => s.Filter == null || s.Filter(payload)))
			{
				switch (subscription.ThreadOption)
				{
					case ThreadOption.UIThread:
						ServiceLocator.Current.GetInstance<IDispatcherFacade>().BeginInvoke(subscription.Action, payload);
						break;
					case ThreadOption.BackgroundThread:
						Task.Run(() =>
						{
							// Skips the delivery if ClearAllPublishers ran between the publish and
							// the start of this task.
							if (publisher == publishers)
								subscription.Action.DynamicInvoke(payload);
						});
						break;
					default:
						subscription.Action.DynamicInvoke(payload);
						break;
				}
			}
		}

		private class Subscription
		{
			public Subscription(object key, Delegate action, ThreadOption threadOption, Predicate<object> filter)
			{
				Key = key;
				Action = action;
				ThreadOption = threadOption;
				Filter = filter;
			}

			public object Key { get; }
			public Delegate Action { get; }
			public ThreadOption ThreadOption { get; }
			public Predicate<object> Filter { get; }
		}
	}

	/// <summary>
	/// An event known by its name, with its data as name/value pairs.
	/// </summary>
	public class NamedEvent
	{
		public NamedEvent(string name, IDictionary<string, object> data)
		{
			Name = name;
			Data = data ?? new Dictionary<string, object>();
		}

		public string Name { get; }
		public IDictionary<string, object> Data { get; }
	}

	/// <summary>
	/// Identifies an event subscription.
	/// </summary>
	public class SubscriptionToken
	{
		public Guid Guid { get; } = Guid.NewGuid();
	}

	/// <summary>
	/// Serializers of event payloads, as the container holds them.
	/// </summary>
	public class EventPayloadSerializerRegistry : IEventPayloadSerializerRegistry
	{
		public IEventPayloadSerializer Get<T>()
		{
			return Container.Current.TryResolve<IEventPayloadSerializer<T>>();
		}
	}
}
