/*
 * Checks the infrastructure under the application: the request dispatcher and its queued
 * processor, the event aggregator, the container and route navigation. EchoRequestHandler returns
 * its text together with the name of the thread that ran it. It can be held on a gate to keep its
 * queue busy, and it throws when the text is missing. CountedRequest counts in a static field how
 * often it is handled. Each test calls TestApp.Init in the constructor, and Dispatch turns the
 * callback-based Execute into a returned response and exception after waiting up to ten seconds.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ValreTra.FarmManager.Configuration;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Configuration.Entities;
using ValreTra.FarmManager.Configuration.Views;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.UI;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using Xunit;

namespace ValreTra.FarmManager.Tests
{
	public class EchoRequest : Request
	{
		public string Text { get; set; }
		public ManualResetEventSlim Gate { get; set; }
	}

	public class EchoResponse : Response
	{
		public string Text { get; set; }
		public string Queue { get; set; }
	}

	public class EchoRequestHandler : RequestHandler<EchoRequest, EchoResponse>
	{
		public override EchoResponse Handle(EchoRequest request)
		{
			// Blocks the handling thread until the test releases the gate, so later requests pile
			// up behind this one.
			request.Gate?.Wait();
			if (request.Text == null)
				throw new ArgumentNullException(nameof(request.Text));
			// The handling thread's name identifies the queue the request ran on.
			return new EchoResponse { Text = request.Text, Queue = Thread.CurrentThread.Name };
		}
	}

	public class CountedRequest : Request
	{
		/// <summary>
		/// Static, so a test that reads it has to reset it first.
		/// </summary>
		public static int Handled;

		public CountedRequest()
		{
			// Marks requests of this type as droppable while another of the same type is still
			// pending.
			ProcessingOptions = RequestProcessingOptions.SkipIfMorePending;
		}
	}

	public class CountedRequestHandler : RequestHandler<CountedRequest, Response>
	{
		public override Response Handle(CountedRequest request)
		{
			Interlocked.Increment(ref CountedRequest.Handled);
			return new Response();
		}
	}

	public class InfrastructureTests
	{
		public InfrastructureTests()
		{
			TestApp.Init();
		}

		static (TResponse, Exception) Dispatch<TRequest, TResponse>(TRequest request) where TRequest : Request where TResponse : Response
		{
			var done = new ManualResetEventSlim();
			TResponse response = null;
			Exception error = null;
			ServiceLocator.Current.GetInstance<IRequestDispatcher>().Execute<TRequest, TResponse>(request, (req, res, ex) =>
			{
				response = res;
				error = ex;
				done.Set();
			});
			Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
			return (response, error);
		}

		[Fact]
		public void A_dispatched_request_is_handled_on_its_queue_and_called_back()
		{
			var (response, error) = Dispatch<EchoRequest, EchoResponse>(new EchoRequest { Text = "hello" });

			Assert.Null(error);
			Assert.Equal("hello", response.Text);
			// The request was handled on the thread named LOCAL.
			Assert.Equal("LOCAL", response.Queue);
		}

		[Fact]
		public void A_failing_handler_calls_back_with_its_exception()
		{
			var (response, error) = Dispatch<EchoRequest, EchoResponse>(new EchoRequest());

			Assert.Null(response);
			// A handler exception reaches the callback in place of a response.
			Assert.IsType<ArgumentNullException>(error);
		}

		[Fact]
		public void The_untyped_form_hands_the_response_through_its_runtime_type()
		{
			var done = new ManualResetEventSlim();
			string text = null;
			// No type arguments are given, yet the callback reads Text, so it must receive the
			// EchoResponse the handler returned.
			ServiceLocator.Current.GetInstance<IRequestDispatcher>().Execute(new EchoRequest { Text = "typed" }, (req, res, ex) =>
			{
				text = res.Text;
				done.Set();
			});

			Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
			Assert.Equal("typed", text);
		}

		[Fact]
		public void A_skippable_request_is_dropped_while_another_of_its_type_waits()
		{
			CountedRequest.Handled = 0;
			var gate = new ManualResetEventSlim();
			var processor = ServiceLocator.Current.GetInstance<IAsyncRequestProcessor>();
			// The gated echo keeps the queue busy, so the three counted requests and the last echo
			// all wait behind it.
			processor.ProcessAsync(new EchoRequest { Text = "busy", Gate = gate }, e => { });
			var done = new CountdownEvent(3);
			for (int i = 0; i < 3; i++)
				processor.ProcessAsync(new CountedRequest(), e => done.Signal());
			var last = new ManualResetEventSlim();
			processor.ProcessAsync(new EchoRequest { Text = "last" }, e => last.Set());

			// Once the last echo completes, only one of the three counted requests has been
			// handled; the others were skipped while more were pending.
			gate.Set();

			Assert.True(last.Wait(TimeSpan.FromSeconds(10)));
			Assert.Equal(1, CountedRequest.Handled);
		}

		[Fact]
		public void Events_reach_subscribers_until_they_unsubscribe_with_the_same_method()
		{
			var events = ServiceLocator.Current.GetInstance<IEventAggregator>();
			var receiver = new Receiver();
			events.Subscribe<Uri>(receiver.Receive);
			// The same method is subscribed twice, once for every URI and once only for hosts
			// starting with x.
			events.Subscribe<Uri>(receiver.Receive, u => u.Host.StartsWith("x"));

			events.Publish(new Uri("http://xa"));
			events.Publish(new Uri("http://b"));
			events.Unsubscribe<Uri>(receiver.Receive);
			events.Publish(new Uri("http://xc"));

			// xa matched both subscriptions and b only the unfiltered one. After Unsubscribe with
			// the same method nothing more arrives, so both subscriptions were removed.
			Assert.Equal(new[] { "xa", "xa", "b" }, receiver.Received);
		}

		[Fact]
		public void The_container_shares_singletons_and_builds_new_transients()
		{
			var container = Container.Current;
			container.Register<Receiver>(Lifestyle.Singleton);
			container.Register<EchoRequestHandler>(Lifestyle.Transient);

			// A singleton resolves to one instance whether it is asked for through the container
			// or the service locator.
			Assert.Same(container.Resolve<Receiver>(), ServiceLocator.Current.GetInstance<Receiver>());
			Assert.NotSame(container.Resolve<EchoRequestHandler>(), container.Resolve<EchoRequestHandler>());
			Assert.Same(ServiceLocator.Current.GetInstance<IEventAggregator>(), container.Resolve<IEventAggregator>());
		}

		[Fact]
		public void A_route_runs_its_controller_action_with_the_argument()
		{
			var db = TestApp.StartWithDatabase(new ConfigurationModule());
			var view = new TestWorkTypeDetailView();
			Container.Current.RegisterInstance<IWorkTypeDetailView>(view);
			var workType = new WorkTypeData { Guid = Guid.NewGuid(), FarmGuid = ServiceLocator.Current.GetInstance<Common.Service.IUserService>().User.FarmGuid, Name = "Packing", Type = WorkTypeType.Hour };
			db.Insert(workType);

			// The id query value is passed as the argument to the WorkTypeDetail controller's
			// Start action.
			Navigator.Go("Configuration/WorkTypeDetail/Start?id=" + workType.Guid);

			view.WaitShown();
			view.WaitShown();
			Assert.Equal("Packing", view.WorkType.Name);
			db.Dispose();
		}

		public class Receiver
		{
			public System.Collections.Generic.List<string> Received { get; } = new System.Collections.Generic.List<string>();

			public void Receive(Uri u) => Received.Add(u.Host);
		}
	}
}
