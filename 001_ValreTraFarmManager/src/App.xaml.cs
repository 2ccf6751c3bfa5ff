/*
 * Starts the WPF application from a hand-written entry point and sends every kind of unhandled
 * exception to Application Insights. The constructor builds one TelemetryClient, wraps it in a
 * logger that becomes the shared log manager, and hooks three handlers: AppDomain, unobserved-task
 * and dispatcher exceptions. Each handler records the exception and flushes at once, and OnExit
 * flushes again on a normal shutdown. Main releases, disposes and clears the static account mutex
 * in a finally block, so this happens however Run ends.
 */
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Logging;
using System;
using System.Globalization;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;

namespace ValreTra.FarmManager
{
    [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.ControlAppDomain)]
    public partial class App
    {
        private TelemetryClient telemetryClient;
        /// <summary>
        /// Shared across the process and null until other code assigns it. ReleaseMutex in Main
        /// requires that the thread running Main owns the mutex.
        /// </summary>
        internal static Mutex selectedAccountMutex;

        /// <summary>
        /// WPF requires a single-threaded apartment UI thread, and with a custom Main the attribute
        /// must sit here.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            try
            {
                var app = new App();
                app.InitializeComponent();
                app.Run();
            }
            finally
            {
                selectedAccountMutex?.ReleaseMutex();
                selectedAccountMutex?.Dispose();
                selectedAccountMutex = null;
            }
        }

        public App()
        {
            // HANDLE UNHANDLED EXCEPTIONS
            TelemetryConfiguration.Active.InstrumentationKey = "APPINSIGHTS_INSTRUMENTATION_KEY_PLACEHOLDER";
            telemetryClient = new TelemetryClient();
            telemetryClient.Context.Device.OperatingSystem = Environment.OSVersion.ToString();
            // A fresh GUID for each launch groups all telemetry from one run under one session.
            telemetryClient.Context.Session.Id = Guid.NewGuid().ToString();

            var logger = new AppInsightsLog(telemetryClient);
            ValreTra.FarmManager.Infrastructure.LogManager.Set(logger);

            // Each hook covers a different source: exceptions escaping any thread, faulted tasks
            // whose exception was never observed, and exceptions thrown on the UI dispatcher.
            AppDomain.CurrentDomain.UnhandledException += HandleUnhandledException;
            TaskScheduler.UnobservedTaskException += HandleUnobservedTaskException;
            Current.Dispatcher.UnhandledException += HandleDispatcherUnhandledException;

            // By default WPF formats bound dates and numbers with en-US. This override makes
            // bindings follow the user's culture. Metadata can be overridden only once per type,
            // so App must be constructed once.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
    new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.Name)));
        }

        private void HandleUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Flushed immediately because the process may end before the next scheduled send.
            telemetryClient.TrackException(e.Exception);
            telemetryClient.Flush();
        }

        void HandleUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object and may not be an Exception, and such values are
            // skipped.
            Exception exception = e.ExceptionObject as Exception;
            if (exception != null)
            {
                telemetryClient.TrackException(exception);
                telemetryClient.Flush();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);

            // Flushes after the base handler so buffered telemetry goes out before the process
            // ends.
            telemetryClient.Flush();
        }

         void HandleDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // e.Handled stays false, so WPF still treats the exception as unhandled after it is
            // recorded.
            telemetryClient.TrackException(e.Exception);
            telemetryClient.Flush();
        }
    }
}
