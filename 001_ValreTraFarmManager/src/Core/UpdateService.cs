/*
 * Checks for and installs updates of a network-deployed application on a timer, saves the outcome
 * through local settings and announces stages through the event aggregator. The constructor starts
 * the timer only when the application is network deployed, then reloads the last saved status and
 * time. Update queues DoUpdate on the thread pool, and the timer callback calls Update unless this
 * run has already installed an update. DoUpdate records each result with SaveStatus and publishes
 * UpdateServiceStatus messages, and Dispose stops the timer.
 */
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Infrastructure.Events;
using System;
using System.Deployment.Application;
using System.Threading;

namespace ValreTra.FarmManager.Core
{
    public class UpdateService : IDisposable
    {
        private readonly ApplicationDeployment deployment;
        private readonly IEventAggregator aggregator;
        private readonly ILocalSettings settings;
        /// <summary>
        /// Null when the application is not network deployed, and after Dispose.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// Read by TimerCallback and written by SaveStatus, which runs on a thread-pool thread
        /// inside DoUpdate.
        /// </summary>
        private UpdateStatus lastStatus;
        private DateTime time;

        public UpdateService(IEventAggregator aggregator, ILocalSettings settings )
        {
            this.aggregator = aggregator;
            this.settings = settings;
            if (ApplicationDeployment.IsNetworkDeployed)
            {
                timer = new Timer(TimerCallback);
                // First check five minutes after start, then every eight hours until DoUpdate
                // reschedules it. The deployment field is set on the next line, well before the
                // first callback fires.
                timer.Change(TimeSpan.FromMinutes(5), TimeSpan.FromHours(8));
                deployment = ApplicationDeployment.CurrentDeployment;
            }

            // Reading saved values is best effort: any exception here is swallowed and the
            // defaults remain.
            try
            {
                string status = settings.AsString("UpdateStatus");
                string timeS = settings.AsString("UpdateTime");
                if (!string.IsNullOrWhiteSpace(status))
                {
                    // An unreadable status becomes Unknown.
                    if (!Enum.TryParse(status, out lastStatus))
                    {
                        lastStatus = UpdateStatus.Unknown;
                    }
                    // An Updated status from an earlier run does not hold back checks in this run.
                    if (lastStatus == UpdateStatus.Updated)
                    {
                        lastStatus = UpdateStatus.Unknown;
                    }
                }

                if (!string.IsNullOrWhiteSpace(timeS))
                {
                    // An unreadable time becomes the current time, while a missing one leaves time
                    // at its default.
                    if (!DateTime.TryParse(timeS, out time))
                    {
                        time = DateTime.Now;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        private void TimerCallback(object state)
        {
            // An Updated status set in this run stops every timer-driven
            // check. Only a direct Update call checks again.
            if (lastStatus == UpdateStatus.Updated)
                return;
            Update();
        }

        public void Update()
        {
            // Does nothing without a deployment. Otherwise the check runs on a thread-pool thread
            // and Update returns at once.
            if (deployment != null)
            {
                ThreadPool.QueueUserWorkItem(o => DoUpdate());
            }
        }

        private void DoUpdate()
        {
            // in case the user chooses to stay on the current version
            timer.Change(TimeSpan.FromDays(1), TimeSpan.FromDays(1));
            try
            {
                // Checking is published before the network call. When no update exists, UpToDate
                // is saved but not published.
                aggregator.Publish<UpdateServiceStatus>(new UpdateServiceStatus { Time = DateTime.Now, UpdateStatus = UpdateStatus.Checking });
                bool updateAvailable = deployment.CheckForUpdate(true);

                // If an update is not available then exit.
                if (!updateAvailable)
                {
                    SaveStatus(UpdateStatus.UpToDate);
                    return;
                }
                // Available is saved but not published, so listeners go straight from Checking to
                // Installing.
                SaveStatus(UpdateStatus.Available);
                aggregator.Publish<UpdateServiceStatus>(new UpdateServiceStatus { Time = DateTime.Now, UpdateStatus = UpdateStatus.Installing });
                var result = deployment.Update();

                // A false result from Update is saved and published as Error.
                if (!result)
                {
                    // Unable to update the application for whatever reason.
                    SaveStatus(UpdateStatus.Error);
                    aggregator.Publish<UpdateServiceStatus>(new UpdateServiceStatus { Time = DateTime.Now, UpdateStatus = UpdateStatus.Error });
                    return;
                }
                SaveStatus(UpdateStatus.Updated);
                aggregator.Publish<UpdateServiceStatus>(new UpdateServiceStatus { Time = DateTime.Now, UpdateStatus = UpdateStatus.Updated });
            }
            catch (Exception ex)
            {
                SaveStatus(UpdateStatus.Error);
                // Any exception from the check or the install is saved as Error and published
                // along with the exception and its message.
                aggregator.Publish<UpdateServiceStatus>(new UpdateServiceStatus { Time = DateTime.Now, UpdateStatus = UpdateStatus.Error, Error = new UpdateError { Exception = ex,  Message  = ex.Message } });
            }
            finally
            {
                // Runs on every path. After any check, the next timer call is eight hours away and
                // then every two days, replacing the one-day delay set at the start.
                timer.Change(TimeSpan.FromHours(8), TimeSpan.FromDays(2));
            }
        }

        /// <summary>
        /// Keeps the in-memory status and time in step with the saved ones. The time is written as
        /// an ISO 8601 string, which the constructor reads back with DateTime.TryParse.
        /// </summary>
        private void SaveStatus(UpdateStatus status)
        {
            lastStatus = status;
            time = DateTime.Now;
            settings.SaveString("UpdateStatus", lastStatus.ToString());
            settings.SaveString("UpdateTime", time.ToISO8601DateTimeString());
        }

        public void Dispose()
        {
            // The field is cleared before disposing, so a second Dispose call finds null and does
            // nothing. temp is also null when no timer was ever created.
            var temp = timer;
            timer = null;
            temp?.Dispose();
        }
    }

    /// <summary>
    /// Message sent through the event aggregator at each published stage; Error is set only when
    /// DoUpdate caught an exception.
    /// </summary>
    public class UpdateServiceStatus
    {
        public UpdateStatus UpdateStatus { get; set; }

        public DateTime Time { get; set; }

        public UpdateError Error { get; set; }
    }

    public class UpdateError
    {
        public string Message { get; set; }

        public Exception Exception { get; set; }
    }
}
