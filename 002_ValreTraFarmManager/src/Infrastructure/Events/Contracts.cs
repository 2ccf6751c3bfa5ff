using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Infrastructure.Events
{
	/// <summary>
	/// Wraps the dispatcher to enable asynchronous event processing.
	/// </summary>
	public interface IDispatcherFacade
	{
		/// <summary>
		/// Executes the specified delegate asynchronously with the specified arguments on the thread the Dispatcher was created on.
		/// </summary>
		void BeginInvoke(Delegate method, object arg);

		/// <summary>
		/// Executes the specified delegate asynchronously on the thread the Dispatcher was created on.
		/// </summary>
		void BeginInvoke(Delegate method);
	}

	/// <summary>
	/// Allows interaction between different components of an application without those components requiring
	/// direct knowledge of one another.  There are three ways of interacting with the <see cref="EventAggregator"/>.
	/// <para/>
	/// <strong>Publish</strong>
	/// <para/>
	/// The method <see cref="Publish"/> is used to raise a event of the specified type.  Any object subscribing
	/// to the type of event being published will receive the message at that time.
	/// <para/>
	/// <strong>Subscribe</strong>
	/// <para/>
	/// To receive a event the target object uses the <see cref="Subscribe"/> method passing an <see cref="Action{T}"/>
	/// delegate.  This delegate is called when messages are published.
	/// <para/>
	/// <strong>Unsubscribe</strong>
	/// <para/>
	/// To <strong>Unsubscribe</strong> from a event, pass the action previously given to <strong>Subscribe</strong>
	/// to the <strong>Unsubscribe</strong> method.  This will remove the target object from future
	/// notifications of the specified message.
	/// </summary>
	public interface IEventAggregator
	{
		/// <summary>
		/// Subscribe to all events.
		/// </summary>
		/// <typeparam name="T">The type being subscribed.</typeparam>
		/// <param name="action">_The action received for the subscribed event.</param>
		void Subscribe<T>(Action<T> action);

		/// <summary>
		/// Subscribe to all events.
		/// </summary>
		/// <typeparam name="T">The type being subscribed.</typeparam>
		/// <param name="action">The action received for the subscribed event.</param>
		/// <param name="filter">A delegate which returns a bool, used to filter when events arrive.</param>
		void Subscribe<T>(Action<T> action, Predicate<T> filter);

		/// <summary>
		/// Subscribe to all events, delivered on the thread given by the thread option.
		/// </summary>
		/// <typeparam name="T">The type being subscribed.</typeparam>
		/// <param name="action">The action received for the subscribed event.</param>
		/// <param name="threadOption">Thread-switching options when delivering the subscribed event.</param>
		void Subscribe<T>(Action<T> action, ThreadOption threadOption);

		/// <summary>
		/// Subscribe to all events, delivered on the thread given by the thread option.
		/// </summary>
		/// <typeparam name="T">The type being subscribed.</typeparam>
		/// <param name="action">The action received for the subscribed event.</param>
		/// <param name="threadOption">Thread-switching options when delivering the subscribed event.</param>
		/// <param name="filter">A delegate which returns a bool, used to filter when events arrive.</param>
		void Subscribe<T>(Action<T> action, ThreadOption threadOption, Predicate<T> filter);

		/// <summary>
		/// Subscribe to all named events.
		/// </summary>
		/// <param name="name">The name of the event being subscribed.</param>
		/// <param name="action">The action received for the subscribed event.</param>
		void Subscribe(string name, Action<NamedEvent> action);

		/// <summary>
		/// Subscribe to all named events.
		/// </summary>
		/// <param name="name">The name of the event being subscribed.</param>
		/// <param name="action">The action received for the subscribed event.</param>
		/// <param name="filter">A delegate that conditionally filters events when raised.</param>
		void Subscribe(string name, Action<NamedEvent> action, Predicate<NamedEvent> filter);

		/// <summary>
		/// Subscribe to all named events, delivered on the thread given by the thread option.
		/// </summary>
		/// <param name="name">_The name of the event being subscribed.</param>
		/// <param name="action">The action received for the subscribed event.</param>
		/// <param name="threadOption">Thread-switching options when delivering the subscribed event.</param>
		void Subscribe(string name, Action<NamedEvent> action, ThreadOption threadOption);

		/// <summary>
		/// Subscribe to all named events, delivered on the thread given by the thread option.
		/// </summary>
		/// <param name="name">The name of the event being subscribed.</param>
		/// <param name="action">The action received for the subscribed event.</param>
		/// <param name="threadOption">Thread-switching options when delivering the subscribed event.</param>
		/// <param name="filter">A delegate that conditionally filters events when raised.</param>
		void Subscribe(string name, Action<NamedEvent> action, ThreadOption threadOption, Predicate<NamedEvent> filter);

		/// <summary>
		/// Publish an event.
		/// </summary>
		/// <typeparam name="T">The type of event being published.</typeparam>
		/// <param name="payload">The event being published.</param>
		void Publish<T>(T payload);

		/// <summary>
		/// Publish a named event.
		/// </summary>
		/// <param name="name">The name of the event being published.</param>
		void Publish(string name);

		/// <summary>
		/// Publish a named event.
		/// </summary>
		/// <param name="name">The name of the event being published.</param>
		/// <param name="data">Data for the event being published.</param>
		void Publish(string name, IDictionary<string, object> data);

		/// <summary>
		/// Unsubscribe a observer from an event. After unsubscribing they are no longer notified about their subscriptions.
		/// </summary>
		/// <typeparam name="T">The type of event being unsubscribed.</typeparam>
		/// <param name="action">The action previously subscribed to the event to unsubscribe.</param>
		void Unsubscribe<T>(Action<T> action);

		/// <summary>
		/// Clears all pending async Publishers.
		/// </summary>
		void ClearAllPublishers();
	}

	/// <summary>
	/// Serializes an event payload as path/value pairs.
	/// </summary>
	public interface IEventPayloadSerializer
	{
		/// <summary>
		/// Serializes an event payload as path/value pairs.
		/// </summary>
		/// <param name="payload">Payload of an event.</param>
		IDictionary<string, object> Serialize(object payload);
	}

	/// <summary>
	/// Holds a collection of event serializers.
	/// </summary>
	public interface IEventPayloadSerializerRegistry
	{
		/// <summary>
		/// Gets a registered serializer.
		/// </summary>
		/// <returns>The serializer.</returns>
		IEventPayloadSerializer Get<T>();
	}

	/// <summary>
	/// Serializes an event payload as path/value pairs.
	/// </summary>
	/// <typeparam name="T">The type of the payload.</typeparam>
	public interface IEventPayloadSerializer<T> : IEventPayloadSerializer
	{
		/// <summary>
		/// Serializes a payload to path/value pairs.
		/// </summary>
		/// <param name="payload">The payload to serialized</param>
		/// <returns>A collection of path/value pairs.</returns>
		IDictionary<string, object> Serialize(T payload);
	}

	/// <summary>
	/// Represents a registered event subscription.
	/// </summary>
	public interface IEventSubscription
	{
		/// <summary>
		/// Gets a <see cref="SubscriptionToken"/>.
		/// </summary>
		SubscriptionToken SubscriptionToken { get; set; }

		/// <summary>
		/// Gets a discrete strategy built to respond to the specific delegate signature (number of paramters)
		/// of the underlying subscriber delegate.
		/// </summary>
		Action<object[]> GetExecutionStrategy();
	}

	/// <summary>
	/// Thread-Switching options for subscribing to the EventAggregator.
	/// </summary>
	public enum ThreadOption
	{
		/// <summary>
		/// The subscriber will be executed in the same thread that published the event.
		/// </summary>
		PublisherThread,
		/// <summary>
		/// The subscriber will be executed in the UI thread.
		/// </summary>
		UIThread,
		/// <summary>
		/// The subscriber will be executed in a background thread.
		/// </summary>
		BackgroundThread
	}
}
